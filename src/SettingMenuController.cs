/*
 * Builds the settings menu and the card handbook for the menu scene, and runs the flow that binds
 * the current account to Facebook. Start builds the option list once, and ShowSettingMenuPage
 * hands that list to the vertical grid, so it depends on Start having run. Option callbacks route
 * to the menu controller, dialogs, the bundle loader, the credits screen and FacebookBind.
 * FacebookBind chains a confirmation dialog, the Facebook login, the server rebind request and a
 * Graph call for the email, and on success it updates the shared user data and player prefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class SettingMenuController : MenuSceneSingleton<SettingMenuController> {

    public UILabel inventoryLabel;

    List<OptionData> _optionList1;
    List<OptionData> _optionList2;

    void Awake() {
        // The first instance to wake becomes the singleton, and later ones leave it unchanged.
        if (_instance == null) {
            _instance = this;
        }
    }
    void Start() {
        _CreateButtonContent();
    }

    void _CreateButtonContent() {

        _optionList1 = new List<OptionData>();
        // Builds options for indexes 0 to 4. Each case fills in the text and callback, and any
        // index whose case leaves no callback is dropped at the end of the loop.
        for (int i = 0; i < 5; i++) {

            OptionData tmpOption = new OptionData();
            tmpOption.optionDataType = OptionDataType.Special;
            tmpOption.isSpecialView = true;
            tmpOption.specialSpriteName = "icon_setting";

            switch (i) {
                case 0:
                    // Opens the inventory menu by passing the menu type to ShiftMiddleContent as
                    // an int.
                    tmpOption.callback = new SimpleCallback(new CallbackData<int>(MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent, (int)MenuAssets.MenuType.Inventory));
                    tmpOption.text = LM.Text(TranslationDataKeys.LABEL_SETTING, TranslationTable.MCSV);
                    break;
                case 1:
                    tmpOption.isWithIcon = false;
                    SimpleCallback languageCallback = new SimpleCallback(new CallbackData<int>(MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent, (int)MenuAssets.MenuType.Language));
                    tmpOption.callback = languageCallback;
                    tmpOption.text = LM.Text(TranslationDataKeys.LABEL_CNGLANG, TranslationTable.MCSV);
                    break;
                case 2:
                    // An account already logged in through Facebook gets no rebind entry, because
                    // breaking here leaves the callback null.
                    if (YPData.userData.loginType == "facebook") {
                        break;
                    }
                    tmpOption.isWithIcon = false;
                    // Binds with no caller callback, so only the dialogs report the outcome.
                    SimpleCallback fbCallback = GameTools.CreateCallback(delegate () {
                        FacebookBind(null);
                    });
                    tmpOption.callback = fbCallback;
                    tmpOption.text = LM.Text(TranslationDataKeys.LABEL_FB_REBIND, TranslationTable.MCSV);
                    break;
                case 3:
                    // Asks for confirmation first. Only the confirm button logs the analytics
                    // event and starts the full download, and when the download completes a
                    // one-button dialog opens.
                    tmpOption.callback = new SimpleCallback(delegate {
                        DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.DIALOG_DL_ING, TranslationTable.MCSV),
                            LM.Text(TranslationDataKeys.DIALOG_DL_WHOLE_GAME, TranslationTable.MCSV),
                            new SimpleCallback(delegate {

                                AnalyticsManager.ButtonDownloadAllLog();

                                ABLoader.GetInstance().DownloadAll(new SimpleCallback(delegate {
                                    DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.DIALOG_DL_COMPLETED, TranslationTable.MCSV),
                                        LM.Text(TranslationDataKeys.DIALOG_DL_COMPLETED, TranslationTable.MCSV),
                                        null, null, DialogButtonType.OneButton);
                                }));
                            }),
                            null, DialogButtonType.TwoButtons);
                    });
                    tmpOption.text = LM.Text(TranslationDataKeys.DIALOG_DL_AUTO, TranslationTable.MCSV);
                    break;
                case 4:
                    tmpOption.isWithIcon = false;
                    // Switches the middle content to the credits menu before initialising the
                    // credits controller.
                    SimpleCallback creditsCallback = GameTools.CreateCallback(delegate () {
                        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent((int)MenuAssets.MenuType.Credit);
                        CreditsController.GetInstance().Init();
                    });
                    tmpOption.callback = creditsCallback;
                    tmpOption.text = LM.Text(TranslationDataKeys.LABEL_CREDITS, TranslationTable.MCSV);
                    break;
                case 5:
                    tmpOption.isWithIcon = false;
                    SimpleCallback quitCallback = GameTools.CreateCallback(delegate() {
                        YPData.userData.ClearMPlayerPref();
                        DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.ERROR_WARNING,TranslationTable.MCSV),
                            LM.Text(TranslationDataKeys.DIALOG_RESTART,TranslationTable.MCSV),
                            new SimpleCallback(Application.Quit),
                            null, DialogButtonType.OneButton);
                    });
                    tmpOption.callback = quitCallback;
                    tmpOption.text = LM.Text(TranslationDataKeys.LABEL_QUIT, TranslationTable.MCSV);
                    break;

                default:
                    break;
            }
            // Filters out options whose case set no callback, so the list holds only clickable
            // entries.
            if (tmpOption.callback != null) {
                _optionList1.Add(tmpOption);
            }
        }
    }

    public void ShowSettingMenuPage() {

        // Uses the list built in Start. Before Start has run, the list is still null.
        VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _optionList1, null);
    }

    public void ShowHandbook() {

        List<CardButtonData> btnDataList = new List<CardButtonData>();

        // Creates one card button per monster in the database, in dictionary order, whether or not
        // that monster has appeared.
        foreach (KeyValuePair<int, Monster> data in MonsterDB.GetMonsterDataDic()) {
            CardButtonData tmpCardButtonData = null;
            if (MonsterDB.CheckIsAppeared(data.Key)) {
                Card appearedCard = new Card(data.Value);
                tmpCardButtonData = new CardButtonData(appearedCard, false);
            } else {
                Card lockedCard = new Card(data.Value);
                tmpCardButtonData = new CardButtonData(lockedCard, false);
            }
            btnDataList.Add(tmpCardButtonData);
        }
        Debug.Log("btnDataList == " + btnDataList.Count);
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, null, null, btnDataList, null, null);
        CardGridController.GetInstance().gridView.Refresh(true);

        // Shows the appeared count over the total. For example, 12 appeared out of 150 monsters
        // reads "12 / 150".
        inventoryLabel.text = YPData.userData.appearedMonsterIds.Count + " / " + MonsterDB.GetMonsterDataDic().Count;
    }

    public void FacebookBind(SimpleCallback callback = null) {
        // When the account is already bound, this only shows the bound account name and returns,
        // so neither callback runs.
        if (YPData.userData.loginType == "facebook") {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FB_REBIND, TranslationTable.MCSV),
                LM.Text(TranslationDataKeys.LABEL_FB_BINDED, TranslationTable.MCSV) + "\n" +
                YPData.userData.binding.name,
                null, null, DialogButtonType.OneButton);
            return;
        } else {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FB_REBIND, TranslationTable.MCSV),
                LM.Text(TranslationDataKeys.LABEL_FB_ONEAC, TranslationTable.MCSV),
                new SimpleCallback(delegate {

                    // Blocks input during the login and server round trip. The _scb callback, from
                    // CreateBlockerCallback(false), is sent on the rebind success, rebind failure
                    // and login failure paths below.
                    DialogManager.GetInstance().BlockerToggle(true);
                    SimpleCallback _scb = DialogManager.GetInstance().CreateBlockerCallback(false);

                    FBController.GetInstance().Login(delegate {

                        // Closes the open dialog as soon as the login returns, before the login
                        // state is checked.
                        DialogManager.GetInstance().CloseDialog();

                        if (FBController.GetInstance().IsLoggedIn) {

                            Dictionary<string, object> parameters = new Dictionary<string, object>();
                            // These values come from the Facebook session that was just opened,
                            // and they are read only after IsLoggedIn has been confirmed.
                            parameters.Add("fbuid", FBController.GetInstance().UserID);
                            parameters.Add("fbAccessToken", FBController.GetInstance().UserAccessToken);

                            API.Request<ReturnJSONData.RebindData>(APIEntry.apiRebind, parameters,
                            delegate (ReturnJSONData.RebindData rebindData) {
                                // Stores the server key returned by the rebind and marks the login
                                // type. Afterwards the rebind option is left out the next time the
                                // list is built, and FacebookBind shows the bound-account dialog.
                                YPData.userData.serverUniqueKey = rebindData.serverUniqueKey;
                                YPData.userData.loginType = "facebook";

                                // The email lookup runs as a separate call. Its result only
                                // updates binding.email, and a failure only logs, so the bind is
                                // reported as done either way.
                                FBController.GetInstance().API(HttpMethod.GET, "me", "?fields=email", delegate (FBAPIResult graphResult) {
                                    if (graphResult.results.ContainsKey("email")) {
                                        string tmpstrEmail = graphResult.results["email"] as string;
                                        YPData.userData.binding.email = tmpstrEmail;
                                    } else {
                                        Debug.Log("could not get email address");
                                    }

                                }, delegate (string error) {
                                    Debug.Log("could not get email address");
                                });

                                DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FB_REBIND,TranslationTable.MCSV),LM.Text(TranslationDataKeys.LABEL_FB_BINDED,TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
                                // Saves the updated user data. The caller's callback runs before
                                // _scb is sent.
                                YPData.userData.SaveToMPlayerPref();

                                AnalyticsManager.FBBindingLog();

                                if(callback != null) {
                                    callback.SendCallback();
                                }
                                if (_scb != null) {
                                    _scb.SendCallback();
                                }
                            }, delegate (ReturnJSONData.BaseData rtnData) {

                                // Sends _scb first, as on the success path, so it is sent whatever
                                // the error.
                                if(_scb != null) {
                                    _scb.SendCallback();
                                }

                                // Subcode 2 shows the already-bound message. Any other failure, or
                                // a null result, shows the generic bind failure.
                                if(rtnData != null && rtnData.errorDetail.subcode == 2) {
                                    DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.ERROR_WARNING, TranslationTable.MCSV),
                                    LM.Text(TranslationDataKeys.ERROR_BIND_ALREADY, TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
                                } else {
                                    DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FAIL, TranslationTable.MCSV),
                                    LM.Text(TranslationDataKeys.LABEL_BIND_FAIL, TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
                                }

                                // Returns true to the API layer after the error has been handled
                                // here.
                                return true;
                            });
                        }
                    },
                    delegate (string error) {
                        // The login error handler and the third handler below behave the same way:
                        // each sends _scb, closes the current dialog and shows the login failure
                        // message.
                        Debug.Log("error == " + error);
                        if (_scb != null) {
                            _scb.SendCallback();
                        }
                        DialogManager.GetInstance().CloseDialog();
                        DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FAIL, TranslationTable.MCSV),
                            LM.Text(TranslationDataKeys.LABEL_LOGIN_FAIL, TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
                    }, delegate {
                        if (_scb != null) {
                            _scb.SendCallback();
                        }
                        DialogManager.GetInstance().CloseDialog();
                        DialogManager.GetInstance().ShowMessageDialog(LM.Text(TranslationDataKeys.LABEL_FAIL, TranslationTable.MCSV),
                            LM.Text(TranslationDataKeys.LABEL_LOGIN_FAIL, TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
                    });
                }), null, DialogButtonType.TwoButtons);
        }
    }
}
