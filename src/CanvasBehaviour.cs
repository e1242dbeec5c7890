/*
 * Drives the UI menus from gameplay events: Awake subscribes handlers to the EventAggregator,
 * Start initializes every menu and sub-menu and shows Main, and each handler hides one menu and
 * shows another by fixed list index. Index 0 is Main, 1 Pause, 2 Death and 3 PauseMenu, so
 * menusList must be in that order in the inspector. Subscriptions are kept in a list so OnDestroy
 * can release them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasBehaviour : MonoBehaviour
{
    [SerializeField]
	private List<MenuBehaviour> menusList, subMenusList;
    [SerializeField]
    private GiftMenuBehaviour giftMenu;

    /// <summary>
    /// Filled in Awake and walked in OnDestroy, which unsubscribes each handle.
    /// </summary>
    private List<Subscription> subscriptionsList = new List<Subscription>();

    private void Awake()
    {
		subscriptionsList.Add(EventAggregator.GameplayRequested.Subscribe(GameplayRequestHandler));
        subscriptionsList.Add(EventAggregator.PlayerHasDied.Subscribe(HandlePlayerDeath));
        subscriptionsList.Add(EventAggregator.PlayerReviveRequested.Subscribe(HandlePlayerRevive));
        subscriptionsList.Add(EventAggregator.GamePauseRequested.Subscribe(HandlePauseRequest));
    }

    private IEnumerator Start()
    {
        // Before any menu is initialized, only the menu whose list index equals the MenuType value
        // stays active.
        SetMenuActive(MenuType.Main);

        for (int i = 0; i < menusList.Count; i++)
            menusList[i].Initialize();
        for (int i = 0; i < subMenusList.Count; i++)
            subMenusList[i].Initialize();

        if (GameController.isTutorial)
        {
            GameObject tutorialUICanvasInstance = Instantiate(Resources.Load<GameObject>("TutorialCanvas"), transform);
            tutorialUICanvasInstance.GetComponent<RectTransform>().SetSiblingIndex(2);
        }

        // Main is shown instantly only after five more frames have passed.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        menusList[0].InstaAppear();
    }

    private void ComingSoonRequested()
    {
        menusList[0].Disappear();//Main
        menusList[2].Disappear();//Death
        menusList[1].Disappear();//Pause
    }

	private void SetMenuActive(MenuType menuType)
	{
		// The enum value is used as a list index, so MenuType order must match menusList order. An
		// enum value past the end of the list leaves every menu inactive.
		for (int index = 0; index < menusList.Count; index++)
			menusList[index].SetActive(index == (int)menuType);
	}

    void OnApplicationPause(bool pause)
    {
        //Дополнительная проверка
        if (!pause)
        {
            // Runs only on resume, so gift availability is checked again when the app returns from
            // the background.
            giftMenu.CheckAvailability();
        }
    }

    private void GameplayRequestHandler()
    {
        menusList[0].Disappear();//Main

        menusList[1].Appear();//Pause
    }

    private void LevelRestartHandler()
    {
        GameplayRequestHandler();
    }

    private void HandlePlayerDeath(){
        menusList[1].Disappear();//Pause

        menusList[2].Appear();//Death
    }

    private void HandlePlayerRevive(){
        menusList[2].Disappear();//Death

        menusList[1].Appear();//Pause
    }

    /// <summary>
    /// Pausing swaps Pause (1) for PauseMenu (3), and unpausing swaps them back.
    /// </summary>
    private void HandlePauseRequest(bool pause){
        if(pause){
            menusList[1].Disappear();//Pause

            menusList[3].Appear();//PauseMenu
        }else{
            menusList[1].Appear();//Pause

            menusList[3].Disappear();//PauseMenu
        }
    }


    void OnDestroy()
    {
        foreach (Subscription tempSubscription in subscriptionsList)
        {
            tempSubscription.Unsubscribe();
        }
    }
}
