/*
 * Initialize wires every control once. Closing goes through OnUndo to OnClose, and sliders and
 * buttons write straight into the Option singleton and then call _Save, which saves and redraws
 * the labels from Option. The sliders take their starting values before their handlers are added.
 * SetWindow switches between the settings controls and the promo code input. The promo code goes
 * out through CUIWebService, and the input is emptied only when the request's callback runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Option window (sound, graphics, account, promo code). Battle HUDs also place it on their
/// own pages and take over CloseBtn. Each change goes to Option at once and is saved in
/// PlayerPrefs (Option.SaveSettings), where Option reads it back on the next start.
/// </summary>
public class UIOption : CUIWindow
{
    public UIButton CloseBtn;

    public UIButton ModelBtn;
    public UILabel ModelLabel;
    public UISlider BGMSlider;
    public UISlider VoiceSlider;
    public UISlider SESlider;
    public UIButton PowerSavingBtn;
    public UILabel PowerSavingLabel;
    public UIButton StaminaGainedBtn;
    public UILabel StaminaGainedLabel;
    public UIButton StoreRefreshedBtn;
    public UILabel StoreRefreshedLabel;
    public UIButton StaminaFullBtn;
    public UILabel StaminaFullLabel;
    public UIButton SkillPointFullBtn;
    public UILabel SkillPointFullLabel;
    public UIButton FightingStoryBtn;
    public UILabel FightingStoryLabel;
    public UIButton PromoCodeTab;

    public UIInput PromoCodeInput;
    public UIButton PromoCodeBtn;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIOption";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        // Every handler below captures this instance, so they all write the Option that exists
        // when Initialize runs.
        Option option = Singleton<Option>.Instance;
        ModelBtn.onClick.Add(new EventDelegate(() =>
        {
            // The models in turn: BestVision, Balance, Performance, then BestVision again.
            Option.Model next = option.currentModel + 1;
            option.currentModel = next == Option.Model.Count ? Option.Model.BestVision : next;
            _Save();
        }));
        // The values are set before the onChange handlers are added, so setting them here does not
        // trigger _Save.
        BGMSlider.value = option.bgmVolume;
        VoiceSlider.value = option.voiceVolume;
        SESlider.value = option.seVolume;
        // Every slider change saves at once, so a single drag saves many times.
        BGMSlider.onChange.Add(new EventDelegate(() => { option.bgmVolume = BGMSlider.value; _Save(); }));
        VoiceSlider.onChange.Add(new EventDelegate(() => { option.voiceVolume = VoiceSlider.value; _Save(); }));
        SESlider.onChange.Add(new EventDelegate(() => { option.seVolume = SESlider.value; _Save(); }));
        PowerSavingBtn.onClick.Add(new EventDelegate(() => { option.powerSaving = !option.powerSaving; _Save(); }));
        StaminaGainedBtn.onClick.Add(new EventDelegate(() => { option.notifyStaminaGained = !option.notifyStaminaGained; _Save(); }));
        StoreRefreshedBtn.onClick.Add(new EventDelegate(() => { option.notifyStoreRefreshed = !option.notifyStoreRefreshed; _Save(); }));
        StaminaFullBtn.onClick.Add(new EventDelegate(() => { option.notifyStaminaFull = !option.notifyStaminaFull; _Save(); }));
        SkillPointFullBtn.onClick.Add(new EventDelegate(() => { option.notifySkillPointFull = !option.notifySkillPointFull; _Save(); }));
        FightingStoryBtn.onClick.Add(new EventDelegate(() => { option.EnableFightingStory = !option.EnableFightingStory; _Save(); }));
        // The tab is itself one of the settings controls, so it hides once the promo page shows;
        // only SetWindow with another page brings the settings back.
        PromoCodeTab.onClick.Add(new EventDelegate(() => { SetWindow(4); }));
        PromoCodeBtn.onClick.Add(new EventDelegate(_SendPromoCode));
        SetWindow(0);
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void SetWindow(int page)
    {
        // Pages 0 to 3 are the settings (graphics, sound, notifications), page 4 the promo code.
        Component[] settings = { ModelBtn, ModelLabel, BGMSlider, VoiceSlider, SESlider, PowerSavingBtn, PowerSavingLabel,
            StaminaGainedBtn, StaminaGainedLabel, StoreRefreshedBtn, StoreRefreshedLabel, StaminaFullBtn, StaminaFullLabel,
            SkillPointFullBtn, SkillPointFullLabel, FightingStoryBtn, FightingStoryLabel, PromoCodeTab };
        foreach (Component c in settings)
        {
            // Every page other than 4 shows all the settings alike, so pages 0 to 3 do not differ
            // here.
            c.gameObject.SetActiveSafe(page != 4);
        }
        PromoCodeInput.gameObject.SetActiveSafe(page == 4);
        PromoCodeBtn.gameObject.SetActiveSafe(page == 4);
        // The labels are redrawn on each switch, so they match Option even if it was changed
        // elsewhere.
        _Refresh();
    }

    private void _Save()
    {
        Singleton<Option>.Instance.SaveSettings();
        _Refresh();
    }

    private void _Refresh()
    {
        Option option = Singleton<Option>.Instance;
        // The key is "Option" followed by the enum value's name, e.g. OptionBalance.
        ModelLabel.text = Localization.Get("Option" + option.currentModel);
        PowerSavingLabel.text = _OnOff(option.powerSaving);
        StaminaGainedLabel.text = _OnOff(option.notifyStaminaGained);
        StoreRefreshedLabel.text = _OnOff(option.notifyStoreRefreshed);
        StaminaFullLabel.text = _OnOff(option.notifyStaminaFull);
        SkillPointFullLabel.text = _OnOff(option.notifySkillPointFull);
        FightingStoryLabel.text = _OnOff(option.EnableFightingStory);
    }

    private static string _OnOff(bool on)
    {
        return Localization.Get(on ? "OptionOn" : "OptionOff");
    }

    /// <summary>
    /// Sends the promo code typed in; its gifts come by mail. An empty code is refused here.
    /// </summary>
    private void _SendPromoCode()
    {
        // Trim removes stray spaces around a code and turns an entry of only spaces into an empty
        // one.
        string code = PromoCodeInput.value.Trim();
        if (code == string.Empty)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("PromoCodeEmpty"));
            return;
        }
        // The request body is a JSON object with the single key code.
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "code", code },
        };
        // The input is cleared and the OK alert shown only inside the callback, so the typed code
        // stays in the input until the callback runs.
        CUIWebService.RequestWithConnectUI("player/promocode", MiniJSON.Json.Serialize(param), true, true, (result) =>
        {
            PromoCodeInput.value = string.Empty;
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("PromoCodeOK"));
        });
    }
}
