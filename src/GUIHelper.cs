using UnityEngine;

/// <summary>
/// Rect helpers for GUI layouts in a fixed native resolution.
/// </summary>
public static class GUIHelper {

    public enum Centers {
        Middle
    }

    /// <summary>
    /// A w*h rect centred in the resolution res (width, height), then moved by (x, y).
    /// </summary>
    public static Rect rectForCenter(float[] res, float x, float y, float w, float h, Centers center) {
        return new Rect((res[0] - w) / 2f + x, (res[1] - h) / 2f + y, w, h);
    }
}
