/*
 * Switches the main map between the area overview and the green field area. It toggles the area
 * objects, the stage locator, the background sprite and the back and message buttons, and has
 * helpers that show or hide the field panel and the main content.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class MainMapController : MonoBehaviour {

    public enum CurrentArea {  Mainmap, Icemountain, Volcano, Greenfield, Electric, Gate, Treasure, EventIsland}
    public GameObject goAreaFields;
    public GameObject goGreenFieldPanel;

    public GameObject goMainContent;

    public RectTransform buttonMenu;
    public RectTransform canvas;

    public Image background;
    public List<Sprite> backgroundSpriteList;

    public List<GameObject> stageLocatorList;

    public GameObject goBackButton;

    public GameObject goMessageButton;

    public GameObject goDailyMissionButton;

    public GameObject goWeeklyMissionButton;

    private CurrentArea _currentArea;
    private bool isInAnyField;

    private static MainMapController _instance;


    /// <summary>
    /// Only the first instance to start registers itself; later ones leave the static reference
    /// unchanged.
    /// </summary>
    void Start() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public static MainMapController GetInstance() {
        return _instance;
    }

    // Update is called once per frame
    void Update() {
    }

    public void travelToGreenField() {
        Debug.Log("changed to greenField");
        goAreaFields.SetActive(false);
        stageLocatorList[0].SetActive(true);
        isInAnyField = true;
        // The Unity object test skips the swap when the sprite slot is null or destroyed.
        if (backgroundSpriteList[1]) {
            background.sprite = backgroundSpriteList[1];
        }
        else {
            Debug.Log("No Image Found");
        }

        // isInAnyField was just set to true, so the back button is shown and the message button
        // hidden whenever goBackButton is assigned.
        if (goBackButton) {
            if (isInAnyField) {
                GetInstance().goBackButton.SetActive(true);
            }
            GetInstance().goMessageButton.SetActive(false);
        }
    }

    public void travelToMainMap() {
        Debug.Log("changed to main map");

        // The buttons change only when the main map sprite is present.
        if (backgroundSpriteList[0]) {
            background.sprite = backgroundSpriteList[0];
            goBackButton.SetActive(false);
            goMessageButton.SetActive(true);
        }


        stageLocatorList[0].SetActive(false);
        goAreaFields.SetActive(true);
        isInAnyField = false;
    }

    public void enablePanel() {
        goGreenFieldPanel.SetActive(true);
        isInAnyField = false;
        goBackButton.SetActive(false);
        Debug.Log("Disable backbutton");
    }

    public void disablePanel() {
        goGreenFieldPanel.SetActive(false);
        goBackButton.SetActive(true);
        Debug.Log("Enable backbutton");
    }

    public void controleMainContent() {

        // activeInHierarchy is false whenever a parent is inactive, so in that case this sets the
        // object active while it stays hidden.
        if (goMainContent.activeInHierarchy) {
            goMainContent.SetActive(false);

        }
        else if (!goMainContent.activeInHierarchy) {
            goMainContent.SetActive(true);
        }

    }

    public void disableMainContent() {
        goMainContent.SetActive(false);
    }
}
