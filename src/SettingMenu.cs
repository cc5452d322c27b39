/*
 * Drives a resolution dropdown and a fullscreen toggle. Start appends four options: the current
 * resolution in angle brackets, then 2560x1440, 1920x1080 and 1280x768. setScreen applies the
 * picked entry by its index and rebuilds the list so that entry 0 shows the size just applied.
 * setFullScreen keeps the current window size and changes only the fullscreen flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingMenu : MonoBehaviour
{
    [SerializeField]
    private TMP_Dropdown Screen_value;

    private TMP_Dropdown.OptionData defaultDataScreen;
    /// <summary>
    /// Their order in the list, after the bracketed entry, fixes the case numbers in setScreen: 1,
    /// 2 and 3.
    /// </summary>
    private TMP_Dropdown.OptionData Resolution_2K = new TMP_Dropdown.OptionData("2560x1440");
    private TMP_Dropdown.OptionData Resolution_fullHD = new TMP_Dropdown.OptionData("1920x1080");
    private TMP_Dropdown.OptionData Resolution_HD = new TMP_Dropdown.OptionData("1280x768");

    [SerializeField]
    private Toggle isFullScreen_toggle;

    private string currentScreenText;
    private int width;
    private int height;


    private void Start()
    {
        Resolution currentResolution = Screen.currentResolution;
        currentScreenText = "<" + currentResolution.width.ToString() + "x" +
            currentResolution.height.ToString() + ">";

        defaultDataScreen = new TMP_Dropdown.OptionData(currentScreenText);

        Screen_value.AddOptions(new List<TMP_Dropdown.OptionData>
        {defaultDataScreen,Resolution_2K,Resolution_fullHD,Resolution_HD});
    }

    public void setScreen()
    {
        // Read before SetResolution, so the logs below show the resolution from before the change.
        Resolution currentResolution = Screen.currentResolution;

        switch (Screen_value.value)
        {
            case 1:
                width = 2560;
                height = 1440;
                Screen.SetResolution(width, height, isFullScreen_toggle.isOn);
                Debug.Log(currentResolution.width + "x" + currentResolution.height + " : " + currentResolution.refreshRate);
                currentScreenText = string.Format("<{0}x{1}>", width, height);
                break;
            case 2:
                width = 1920;
                height = 1080;
                Screen.SetResolution(width,height,isFullScreen_toggle.isOn);
                Debug.Log(currentResolution.width + "x" + currentResolution.height + " : " + currentResolution.refreshRate);
                currentScreenText = string.Format("<{0}x{1}>", width, height);
                break;
            case 3:
                width = 1280;
                height = 768;
                Screen.SetResolution(width, height, isFullScreen_toggle.isOn);
                Debug.Log(currentResolution.width + "x" + currentResolution.height + " : " + currentResolution.refreshRate);
                currentScreenText = string.Format("<{0}x{1}>", width, height);
                break;
            // Entry 0 is the current size, so picking it applies nothing, yet the list is still
            // rebuilt below.
            case 0:
                break;
            default:
                Debug.Log("No set screen");
                break;
        }

        // For example, after picking 1920x1080 the list becomes <1920x1080>, 2560x1440, 1920x1080,
        // 1280x768.
        defaultDataScreen = new TMP_Dropdown.OptionData(currentScreenText);

        Screen_value.ClearOptions();
        Screen_value.AddOptions(new List<TMP_Dropdown.OptionData>
        {defaultDataScreen,Resolution_2K,Resolution_fullHD,Resolution_HD});

    }

    public void setFullScreen()
    {
        // Reuses the current window width and height, so only the fullscreen state changes.
        Screen.SetResolution(Screen.width, Screen.height, isFullScreen_toggle.isOn);
    }
}
