/*
 * A gift-shop window that shows one gift at a time, with left and right buttons and a row of page
 * dots for moving between the active gifts. Initialize builds the gift list, or a single guide
 * gift while guide step 1502 is running, then calls SetUIGift. SetUIGift loads the gift's picture
 * and rewires the buy button. Update calls updatetimer on an interval, and updatetimer refreshes
 * the count or countdown label and the buy button's sprite, text and enabled state from the
 * current gift's timers and amounts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGifts : CUIWindow
{
    public UITexture m_Texture;

    public UISprite BtnSprite;

    public UILabel BtnLabel;

    public UILabel Times;

    public UIButton Btn;

    NewGuideButton newGuideBuyButton;

    Gift gift;

    bool Amount = false;

    [HideInInspector]
    public UIButton lBtn, rBtn;

    /// <summary>
    /// Unbounded counter moved by the arrow buttons; getIndex wraps it into the gift list.
    /// </summary>
    int giftindex;
    int giftCount;
    public UISprite point;
    /// <summary>
    /// Sprite names for the enabled and disabled buy button, then for the selected and unselected
    /// page dot.
    /// </summary>
    string open = "ID_button_p01";
    string close = "ID_button_p03a";
    string Opoint = "ID_frame_11";
    string Cpoint = "ID_frame_10";
    /// <summary>
    /// Page dots: the scene's own point sprite first, then one clone for each further gift.
    /// </summary>
    List<UISprite> pointList = new List<UISprite>();

    List<Gift> giftList = new List<Gift>();
    /// <summary>
    /// Seconds gathered since the last refresh; updatetime is the refresh interval, which
    /// updatetimer may change.
    /// </summary>
    float startTime;
    float updatetime = 1;

    public override void Show()
    {
        base.Show();
        // A gift with no amount left closes the window as soon as it is shown.
        if (gift.Amount == 0)
            OnClose();
    }

    public override void Initialize()
    {
        newGuideBuyButton = NewGuideButton.AddNewGuideButton(Btn.gameObject, "Button", "UIGift", "BuyBtn",
    GetComponent<UIPanel>(), false);
        // The guide path builds a one-off gift from settings (price and reward item) and hides the
        // arrows and dots. giftCount stays 0 here, so the dot loop below runs zero times.
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(1502))
        {
            Gift gift = new Gift();
            gift.NewGuide = true;
            gift.Index = -1;
            gift.Name = string.Empty;
            gift.Price = Int32.Parse(CommonData.Instance.GetSetting("NewGuideGiftCost"));
            gift.Amount = 1;
            gift.ItemList = new List<Item>();
            gift.ItemList.Add(new Item(CommonData.Instance.GetSetting("NewGuideGiftReward"), 1));
            lBtn.gameObject.SetActiveSafe(false);
            rBtn.gameObject.SetActiveSafe(false);
            point.transform.parent.gameObject.SetActiveSafe(false);
            this.gift = gift;
        }
        else
        {
            // Only gifts with IsActive set are copied into giftList, and the first one shown is
            // the one at the wrapped giftindex.
            giftCount=MainPlayer.Instance.giftManager.GiftCount;
            if (giftCount > 0)
            {
                for (int i = 0,count=MainPlayer.Instance.giftManager.GiftList.Count;i <count; i++)
                {
                    if (MainPlayer.Instance.giftManager.GiftList[i].IsActive)
                    {
                        giftList.Add(MainPlayer.Instance.giftManager.GiftList[i]);
                    }
                }
                gift = giftList[getIndex()];

            }
            else
            {
                OnClose();
            }
        }

        if(giftCount==1)
         {
            lBtn.gameObject.SetActiveSafe(false);
            rBtn.gameObject.SetActiveSafe(false);
            point.transform.parent.gameObject.SetActiveSafe(false);
            }
        else
        {
          
            // Index 0 reuses the template dot, and every later dot is cloned under the same
            // parent. For 3 gifts, the result is the template plus 2 clones.
            for (int i = 0; i < giftCount; i++)
            {
                if(i==0)
                {
                    pointList.Add(point);
                }
                else
                {
                    
                    UISprite p = NGUITools.AddChild(point.transform.parent.gameObject, point.gameObject).GetComponent<UISprite>();
                    pointList.Add(p);
                }
              
            }
            setPoint();
        }
        SetUIGift();

        lBtn.onClick.Add(new EventDelegate(onLBtn));
        rBtn.onClick.Add(new EventDelegate(onRBtn));
    }

    int getIndex()
    {
        int index = 0;
        // Wraps the counter into the range 0 to giftCount-1, because C# % keeps the sign of the
        // dividend. Example: giftindex -1 with giftCount 3 gives -1 % 3 = -1, which is below 0, so
        // -1 + 3 = 2, the last gift.
        index = Mathf.Abs(giftindex % giftCount >= 0 ? giftindex % giftCount : giftindex % giftCount + giftCount);
        return index;
    }
    void onLBtn()
    {
        giftindex--;
        gift = giftList[getIndex()];
        setPoint();
        SetUIGift();
    }
    void onRBtn()
    {
        giftindex++;
        gift = giftList[getIndex()];
        setPoint();
        SetUIGift();
    }

    void SetUIGift()
    {
        if (gift != null)
        {
            if (gift.Amount > 0)
            {
                Amount = true;
            }
            // Frees the previous web texture before the next one loads; the guide gift is skipped,
            // matching OnDestroy. The texture stays hidden until CheckTexture's callback hands
            // back the picture.
            if (!gift.NewGuide)
            CommonData.Instance.RemoveWebTexture(m_Texture.mainTexture);
            m_Texture.enabled = false;
            gift.CheckTexture(delegate (Texture pic)
            {
                m_Texture.mainTexture = pic;
                m_Texture.enabled = true;
            });

            // Clearing first keeps repeated calls, one per arrow press, from stacking several
            // purchase handlers.
            Btn.onClick.Clear();
            Btn.onClick.Add(new EventDelegate(() =>
            {
                // Checks run in this order, and the first one that matches shows its alert and
                // stops the purchase: AD start timer running, AD timer running, end timer expired,
                // then fake amount at zero.
                if (!gift.NewGuide)
                {
                    if (gift.ADStartTimer > 0)
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160005"));
                        return;
                    }
                    if (gift.ADTimer > 0)
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160003"));
                        return;
                    }
                    if (gift.EndTimer <= 0)
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160005"));
                        return;
                    }
                    if (gift.FakeAmount == 0)
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160005"));
                        return;
                    }
                }

                // check_price true refuses the purchase and shows the no-gem dialog when the
                // player's Gem is below the price. ChangeGem is then called with the price, the UI
                // refresh hook runs if set, and gift.BuyGift follows. Its callback runs
                // onFinished, shows the bought items and refreshes the labels.
                Action<bool, Action> BuyGift = (check_price, onFinished) =>
                {
                    if (check_price && MainPlayer.Instance.Gem < (uint)gift.Price)
                    {
                        Singleton<CUIManager>.Instance.ShowNoGemDialog(() =>
                        {
                        });
                        return;
                    }

                    MainPlayer.Instance.ChangeGem(0, (uint)gift.Price);
                    if (MainPlayer.Instance.fnUpdateUI != null)
                        MainPlayer.Instance.fnUpdateUI();
                    gift.BuyGift(() =>
                    {
                        if (onFinished != null)
                            onFinished();

                        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, gift.buyItemList, true);

                        updatetimer();
                    }, false);
                };
                // The guide gift skips both the price check and the confirmation dialog.
                // Afterwards its Amount is set to 0 and the guide button is skipped. A normal gift
                // asks for confirmation first, with %cost replaced by the price.
                if (gift.NewGuide)
                BuyGift(false, () =>
                {
                    gift.Amount = 0;
                    Times.text = gift.Amount.ToString();
                    newGuideBuyButton.Skip();
                });
                else
                Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI160007").Replace("%cost", gift.Price.ToString()), new EventDelegate(() =>
                {
                    BuyGift(true, null);

                }));
            }));
        }
        // Runs even when gift is null; updatetimer then returns at once.
        updatetimer();
    }

    void Update()
    {
        // Refreshes once every updatetime seconds rather than every frame.
        startTime += Time.deltaTime;
        if (startTime >= updatetime)
        {
            startTime = 0;
            updatetimer();
        }
    }
    void updatetimer()
    {
        if (gift == null)
            return;
        // The guide gift shows its Amount, and FakeAmount alone decides whether the button is
        // enabled.
        if (gift.NewGuide)
        {
            Times.text = gift.Amount.ToString();

            if (gift.FakeAmount > 0)
            {
                newGuideBuyButton.EnableButton(true);
                BtnSprite.spriteName = open;
                BtnLabel.text = Localization.Get("UI160004");
            }
            else
            {
                newGuideBuyButton.EnableButton(false);
                BtnLabel.text = Localization.Get("UI160005");
                BtnSprite.spriteName = close;
            }
            return;

        }
        TimeSpan span = new TimeSpan();
        if (gift.ADTimer > 0)
        {
            span = gift.ADTime - DateTime.Now;
            // Shows whole days with a localized suffix when at least one day is left, otherwise
            // hh:mm:ss. For example, 0 days 2 h 5 m 9 s gives "02:05:09".
            if (span.Days > 0)
            {
                Times.text = span.Days.ToString() + Localization.Get("UI160008");
            }
            else
            {
                Times.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
            }
            newGuideBuyButton.EnableButton(false);
            BtnLabel.text = Localization.Get("UI160003");
            BtnSprite.spriteName = close;
        }
        else if (gift.EndTimer <= 0)
        {
            newGuideBuyButton.EnableButton(false);
            Times.text = Localization.Get("UI160005");
            BtnLabel.text = Localization.Get("UI160005");
            BtnSprite.spriteName = close;
        }
        else if (gift.FakeAmount > 0)
        {
            // While units remain, the next refresh comes after a random 5 to 29 seconds, since the
            // int overload of Random.Range excludes its upper bound.
            updatetime = UnityEngine.Random.Range(5, 30);
            Times.text = gift.FakeAmount.ToString();
            newGuideBuyButton.EnableButton(true);
            BtnSprite.spriteName = open;
            BtnLabel.text = Localization.Get("UI160004");
        }
        else if (gift.FakeAmount == 0)
        {
            newGuideBuyButton.EnableButton(false);
            Times.text = Localization.Get("UI160005");
            BtnLabel.text = Localization.Get("UI160005");
            BtnSprite.spriteName = close;
        }
        else
        {
            // Reached only when FakeAmount is neither positive nor zero. The refresh interval goes
            // back to 1 second so the countdown to EndTime ticks every second.
            updatetime = 1;
            newGuideBuyButton.EnableButton(true);
            BtnSprite.spriteName = open;
            BtnLabel.text = Localization.Get("UI160004");
            span = gift.EndTime - DateTime.Now;
            if (span.Days > 0)
            {
                Times.text = span.Days.ToString() + Localization.Get("UI160008");
            }
            else
            {
                Times.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
            }
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIGifts";
    }

    public override bool OnUndo()
    {
        // Back or undo closes the window, and returning true reports the action as handled.
        OnClose();
        return true;
    }

    protected override void OnDestroy()
    {
        // Only non-guide gifts load web textures, so only they release one here.
        if (gift != null && !gift.NewGuide)
        CommonData.Instance.RemoveWebTexture(m_Texture.mainTexture);
        base.OnDestroy();
    }

    void setPoint()
    {
        // The guide gift has no dots, so there is nothing to update.
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(1502))
            return;
        int selectindex = getIndex();
        for (int i = 0; i < giftCount; i++)
        {
            // The selected dot gets the selected sprite and tweens to full scale over 0.15
            // seconds. Every other dot gets the unselected sprite and shrinks to half scale.
            if (i == selectindex)
            {
                pointList[i].spriteName = Opoint;
                TweenScale.Begin(pointList[i].gameObject, 0.15f, Vector3.one);
            }
            else
            {
                pointList[i].spriteName = Cpoint;
                TweenScale.Begin(pointList[i].gameObject, 0.15f, new Vector3(0.5f, 0.5f));
            }
        }
    }

}
