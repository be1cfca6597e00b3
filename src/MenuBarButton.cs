/*
 * Describes one immediate-mode GUI icon button for a menu bar. The constructor loads a base skin,
 * optional background textures and a set of icon textures chosen by the button type, all from
 * Resources. DrawButton then paints the backgrounds and the button each time it is called. Because
 * it uses GUI.DrawTexture and GUI.Button, it has to run inside an OnGUI pass. Callers read the
 * click either from its return value or from the clicked field.
 */
using UnityEngine;

public class MenuBarButton
{
    /// <summary>
    /// Holds the result of the most recent DrawButton call, which is true only for the GUI event in
    /// which GUI.Button reports a click.
    /// </summary>
    public bool clicked;
    public Rect rect;
    public GUIContent contents;
    public GUIStyle style;
    private GUISkin baseSkin;
    private string iconPath = "GUI/GUIButtons/ButtonIcons/Icons_375/";

    public Texture bgTexture;
    public Texture bgBottomTexture;
    public Texture bgLeftTexture;
    /// <summary>
    /// Off by default. The owner must set it before DrawButton paints the bottom strip, even when
    /// bgBottomTexture has loaded.
    /// </summary>
    public bool BottomShadowVisible;

    public enum ButtonTypes
    {
        Menu,
        ViewTrack,
        ShowSectors,
        ShowCheckpoints,
        ShowTrail,
        ResetRace,
        CameraChange
    }

    public ButtonTypes ButtonType;


    /// <summary>
    /// DrawButton uses rect as given, with no scaling. When useBg is false, the three background
    /// textures stay null and DrawButton skips them.
    /// </summary>
    public MenuBarButton(Rect rect, GUIContent contents, ButtonTypes type, bool useBg = true)
    {
        this.rect = rect;
        this.contents = contents;
        this.ButtonType = type;

        // The default style below copies this skin's button style, so the asset must load; a
        // failed load leaves baseSkin null, and reading its button then throws.
        baseSkin = Resources.Load("GUI/GUIButtons/MenuBarIconBase") as GUISkin;

        if (useBg)
        {
            bgTexture = Resources.Load("GUI/GUIButtons/MENU_BG_BODY") as Texture2D;
            bgLeftTexture = Resources.Load("GUI/GUIButtons/MENU_BG_LEFT_SHADOW") as Texture2D;
            bgBottomTexture = Resources.Load("GUI/GUIButtons/MENU_BG_BOTTOM") as Texture2D;
        }

        // Default style
        style = new GUIStyle(baseSkin.button);

        // Every icon load in the switch below uses this folder, replacing the value the field was
        // initialised with.
        iconPath = "GUI/GUIButtons/ButtonIcons/Icons_100/"; 

        // Each case assigns three states: the normal icon, the icon shown on hover and the icon
        // shown while pressed. A name that matches no asset makes the cast yield null, leaving
        // that state without a background.
        switch (type)
        {
            case ButtonTypes.Menu :
                style.normal.background = Resources.Load(iconPath + "MENU") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "MENU_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "MENU_OFF") as Texture2D;
                break;

            case ButtonTypes.ViewTrack:
                style.normal.background = Resources.Load(iconPath + "track_view") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "track_view_on") as Texture2D;
                // ViewTrack reuses its normal icon for the pressed state.
                style.active.background = Resources.Load(iconPath + "track_view") as Texture2D;
                break;

            case ButtonTypes.ShowTrail:
                style.normal.background = Resources.Load(iconPath + "VIEW_TRACK") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "VIEW_TRACK_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "VIEW_TRACK_OFF") as Texture2D;
                break;

            case ButtonTypes.ShowCheckpoints :
                style.normal.background = Resources.Load(iconPath + "CHECKPOINT") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "CHECKPOINT_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "CHECKPOINT_OFF") as Texture2D;
                break;

            case ButtonTypes.ShowSectors:
                style.normal.background = Resources.Load(iconPath + "SECTORS") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "SECTORS_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "SECTORS_OFF") as Texture2D;
                break;

            case ButtonTypes.ResetRace:
                style.normal.background = Resources.Load(iconPath + "PLAY_AGAIN") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "PLAY_AGAIN_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "PLAY_AGAIN_OFF") as Texture2D;
                break;
            case ButtonTypes.CameraChange:
                style.normal.background = Resources.Load(iconPath + "PLAY_AGAIN") as Texture2D;
                style.hover.background = Resources.Load(iconPath + "PLAY_AGAIN_ON") as Texture2D;
                style.active.background = Resources.Load(iconPath + "PLAY_AGAIN_OFF") as Texture2D;
                break;
        }
    }   

    /// <summary>
    /// Backgrounds are drawn before the button, so the button is painted on top of them.
    /// </summary>
    public bool DrawButton()
    {
        // Draw Body
        if (bgTexture != null)
        {
            GUI.DrawTexture(new Rect(this.rect.x, this.rect.y, this.rect.width, this.rect.height), bgTexture, ScaleMode.StretchToFill);
        }

        if (bgLeftTexture != null)
        {
            // Drawn at the same size immediately to the right of the button, not inside it.
            GUI.DrawTexture(new Rect(this.rect.x + this.rect.width, this.rect.y, this.rect.width, this.rect.height), bgLeftTexture, ScaleMode.StretchToFill);
        }

        if (bgBottomTexture != null && BottomShadowVisible)
        {
            // Placed directly below the button and twice its width, so it spans both the body and
            // the strip to its right; for example, rect (10, 0, 50, 50) gives a strip at (10, 50,
            // 100, 50).
            GUI.DrawTexture(new Rect(this.rect.x, this.rect.height + this.rect.y, this.rect.width*2, this.rect.height), bgBottomTexture, ScaleMode.StretchToFill);
        }

        clicked = GUI.Button(new Rect(this.rect.x, this.rect.y, this.rect.width, this.rect.height), this.contents, this.style);
        return clicked;
    }

}
