/*
 * Lays out a vertical column of MenuBarButton entries for the race screen and routes their clicks
 * to the UserInterface handlers. Button size depends on screen DPI, and adding or removing a
 * button restacks the column from the bar's position. DrawGUI draws each button and calls the
 * handler that matches its type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIMenuBar {

	private UserInterface UI;
	private Vector2 position;

	private float btnWidth = 75f;
	private float btnHeight = 75f;

	private List<MenuBarButton> buttons = new List<MenuBarButton>();

	public UIMenuBar(UserInterface ui, Vector2 position)
	{
		this.UI = ui;
		this.position = position;

		// Screens of 300 dpi or more get 115-unit buttons, others 100; the height then equals the
		// width.
		if(Screen.dpi >= 300f)
		{
			btnWidth = 115f;
		}
		else
		{
			btnWidth = 100f;
		}

		btnHeight = Mathf.FloorToInt(btnWidth);
	}

	public void AddButton(MenuBarButton.ButtonTypes type)
	{
		buttons.Add(new MenuBarButton(new Rect(position.x, position.y, btnWidth, btnHeight), new GUIContent(), type, true));

		UpdateButtonPosition();
	}

	public void RemoveButton(MenuBarButton.ButtonTypes type)
	{
		buttons.RemoveAll(obj => obj.ButtonType == type);
		UpdateButtonPosition();
	}
	public void RemoveAllButtons()
	{
		buttons.Clear();
	}

	public float GetBarHeight()
	{
		// Adds half a button for the gap below the column: three 100-unit buttons give 3 * 100 +
		// 50 = 350.
		return buttons.Count * btnHeight + btnHeight/2 ;
	}

	public void UpdateButtonPosition()
	{

		for(int i = 0; i < buttons.Count; i++)
		{
			Rect rect = buttons[i].rect;
			// Example: with the bar at y 20 and height 100, the buttons sit at 20, 120 and 220.
			rect.y =  Mathf.FloorToInt(i * btnHeight + position.y);

			buttons[i].rect = rect;

			// Every button clears its shadow first, so only the bottom button shows one after the
			// loop.
			buttons[i].BottomShadowVisible = false;

			Debug.Log("rect " + i  + " y " + rect.y + " height " + rect.height);
		}

		if(buttons.Count > 0)
		{
			buttons.Last().BottomShadowVisible = true;
		}
	}


	public void DrawGUI()
	{
		foreach(var button in buttons)
		{
			// When a button reports a press, its type chooses the UserInterface handler; types not
			// listed here do nothing.
			if(button.DrawButton())
			{
				switch(button.ButtonType)
				{
				case MenuBarButton.ButtonTypes.Menu:
					UI.MenuButtonPress();
					break;
				case MenuBarButton.ButtonTypes.ViewTrack:
					UI.ViewTrackButtonPress();
					break;
				case MenuBarButton.ButtonTypes.ShowTrail:
					UI.TrailButtonPress();
					break;
				case MenuBarButton.ButtonTypes.ShowCheckpoints:
					UI.CheckpointsButtonPress();
					break;
				case MenuBarButton.ButtonTypes.ShowSectors:
					UI.SectorButtonPress();
					break;
				case MenuBarButton.ButtonTypes.CameraChange:
					UI.CarCameraChangeButtonPress();
					break;
				case MenuBarButton.ButtonTypes.ResetRace:
					UI.ResetButtonPress();
					break;
				}
			}
		}
	}

}
