/*
 * Fills an info screen in Start with two texts. One is the game version from GameStateManager. The
 * other is a multi-line report of device, CPU, GPU, graphics feature support and screen details,
 * read once from Unity's SystemInfo and Screen. A back button returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameInfo : MonoBehaviour 
{
    #region UIelements
    [SerializeField] private Text versionText;
    [SerializeField] private Text systemInfoText;
    [SerializeField] private Button backButton;
    #endregion

    // Use this for initialization
    void Start ()
    {
        // Button listeners
        backButton.onClick.AddListener(()=>
        {
            Application.LoadLevel(GameStateManager.MAIN_MENU);
        });

        versionText.text = GameStateManager.GameVersion;
        systemInfoText.text = getDeviceInfo();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Builds one line each for device, CPU, GPU, feature flags and screen, joined by newlines. The
    /// flags print as True or False, and the memory sizes are in megabytes as SystemInfo reports
    /// them.
    /// </summary>
    private string getDeviceInfo()
    {
        string info = "Device: " + SystemInfo.deviceModel + ", " + SystemInfo.deviceName + ", " + SystemInfo.systemMemorySize + " MB RAM";
        info += "\nCPU: " + SystemInfo.processorType + ", Cores " + SystemInfo.processorCount;
        info += "\nGPU: " + SystemInfo.graphicsDeviceVendor + ", " + SystemInfo.graphicsDeviceName + ", " + SystemInfo.graphicsMemorySize + " MB RAM";
        info += "\nSupported features: Shaders " + SystemInfo.supportsComputeShaders + ", Vertex programs " + SystemInfo.supportsVertexPrograms + ", Sparse Textures " + SystemInfo.supportsSparseTextures;

        info += ", Instancing " + SystemInfo.supportsInstancing + ", Stencil " + SystemInfo.supportsStencil + ", Shadows " + SystemInfo.supportsShadows + ", Cubemap " + SystemInfo.supportsRenderToCubemap;
        info += ", Render targets " + SystemInfo.supportedRenderTargetCount + ", ImageEffects " + SystemInfo.supportsImageEffects + ", RenderTextures " + SystemInfo.supportsRenderTextures;
        

        // Screen.dpi is 0 when the platform cannot report it, so that case prints a scaling
        // warning instead of a DPI value.
        if (Screen.dpi <= 0)
        {
            info += "\nScreen resolution " + Screen.width + " x " + Screen.height + ". The device doesn't report screen DPI. Scaling issues may be experienced.";
        }
        else
        {
            info += "\nScreen resolution " + Screen.width + " x " + Screen.height + " DPI: " + Screen.dpi;
        }
        

        return info;
    }
}
