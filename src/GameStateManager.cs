/*
 * Keeps app state that outlives scene loads in one lazily created component: the chosen car, the
 * tweak and replay options for the next race, a device power level and the scene names of the
 * menus. NavigationStack is a static list of scene names used as a back stack by
 * NavigateToPrevious.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
// simple singleton object with util functions for restoring the app state between scenes

public class GameStateManager : MonoBehaviour {
  public static readonly string MAIN_MENU        = "MenuMain";
  public static readonly string SETTINGS_MENU    = "MenuSettings";
  public static readonly string INFO_MENU        = "MenuGameInfo";
  public static readonly string CAR_SELECT_MENU  = "MenuCarSelect";
  public static readonly string WORKSHOP_MENU    = "MenuCarWorkshop";
  public static readonly string ITEM_SHOP_MENU   = "MenuItemShop";
  public static readonly string TRACK_RESULTS_MENU = "MenuTrackResults";
  public static readonly string TRACK_SELECT_MENU  = "MenuTrackSelect";
  public static readonly string GameVersion        = "0.8.4";

  public Car SelectedCar;
  public bool PlayWithTweakedCar = false;
  public Replay StartTrackWithReplay;

  private static GameStateManager instance;
  /// <summary>
  /// Starts at 0; FramerateScaler sets it to 1 once frames have run slow for long enough.
  /// </summary>
  public int DevicePowerLevel = 0;

  public static List<string> NavigationStack = new List<string>();

  public static GameStateManager Instance {
    get {
      // The first read builds a new GameObject carrying this component; instance is assigned
      // nowhere else here.
      return instance ?? (instance = new GameObject("GameStateManager").AddComponent<GameStateManager>());
    }
  }

  /// <summary>
  /// Pops and loads the most recently added scene name. With an empty stack it loads the given
  /// default, or the main menu when that default is null or empty.
  /// </summary>
  public static void NavigateToPrevious(string defaultSceneName) {
    if (GameStateManager.NavigationStack.Count > 0) {
      string back = NavigationStack.Last();
      GameStateManager.NavigationStack.RemoveAt(NavigationStack.Count - 1);
      Application.LoadLevel(back);
    } else {
      if (defaultSceneName != null && defaultSceneName.Length > 0) {
        Application.LoadLevel(defaultSceneName);
      } else {
        Application.LoadLevel(MAIN_MENU);
      }
    }
  }
}
