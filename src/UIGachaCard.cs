/*
 * Drives one gacha reward card through a small state machine. A button click or OpenClick moves
 * state from 0 to 1. Update then swaps the click handler for press-and-hold tip handlers, plays
 * the flip clip and effect, and waits in state 2 for that clip to end. It then shows the localized
 * item name with a fade-in and settles in state 3 on a looping clip, which Checkclick reports.
 * AddAlpha later fades the card's parts out and destroys myself when the card fade ends.
 */
using UnityEngine;

public class UIGachaCard : MonoBehaviour 
{

    public GameObject sfx_reversal;

	public GameObject summon_card;
	public GameObject summon_grade;
    public GameObject myself;
	public GameObject sfx_basic;
    public GameObject label_ui;

	public int count;
    public int item;
    public int rank;
    public int type;
    public string icon;
    public string name;

	public UILabel itemname;
	public UILabel name_prefab;

	private UIButton card_btn;
	private UILabel count_label;
	private UITexture itemtexture;

	private string resoursepath = "Texture/Icon/";
	
	private Animation card_animation;

	/// <summary>
	/// 0 waiting, 1 open requested, 2 flip clip playing, 3 revealed; Update acts on the value each
	/// frame.
	/// </summary>
	public int state = 0;
	private GameObject card_set;

    /// <summary>
    /// Set on press so that press-out only hides a tip this card opened itself.
    /// </summary>
    private bool opentip = false;
    private float Nowtime = 0;

       public void OpenClick()
    {
        // Only advances from 0, so a repeat call while the flip runs or after it does not restart
        // it.
        if (state < 1)
        {
            state = 1;
        }
    }

    public void Deletethreed()
    {
      // Removing the renderer hides the 3D card face; the name label then takes the prefab's top
      // gradient colour.
      MeshRenderer msd = summon_card.GetComponent<MeshRenderer>();
      Destroy(msd);
      itemname.gradientTop = name_prefab.gradientTop;
      if (null != sfx_basic)
        Destroy(sfx_basic);
    }
    public bool Checkclick()
    {
        if (state == 3)
        {
            return true; 
        }

        return false;
    }
    /// <summary>
    /// Fades card, grade, myself, label and name toward zero alpha; only the card fade gets an
    /// explicit one-second duration and the cardfinish hook, which blanks the name text and
    /// destroys myself.
    /// </summary>
    public void AddAlpha(GameObject cardset)
    {
       card_set = cardset;
       TweenAlpha tad = summon_card.AddComponent<TweenAlpha>();
       tad.to = 0;
       tad.duration = 1;
       tad.AddOnFinished(cardfinish);
       TweenAlpha tag = summon_grade.AddComponent<TweenAlpha>();
       tag.to = 0;
       TweenAlpha tam = myself.AddComponent<TweenAlpha>();
       tam.to = 0;
       TweenAlpha ta = label_ui.AddComponent<TweenAlpha>();
       ta.to = 0;
       TweenAlpha tain = itemname.gameObject.AddComponent<TweenAlpha>();
       tain.to = 0;
       tain.AddOnFinished(onnamefinish);
    }
    public void SetItem()
    {
        Item _item = new Item(item , count);
        ItemSlot slot = GetComponentInChildren<ItemSlot> ();
        slot.SetItem (_item, true, ItemSlotType.None);
    }
    private void onnamefinish()
    {
       TweenAlpha tain = itemname.gameObject.GetComponent<TweenAlpha>();
       Destroy(tain);
    }
	private void cardfinish()
    {
       TweenAlpha tain = itemname.gameObject.GetComponent<TweenAlpha>();
       Destroy(tain);
       itemname.text = "";
       if (null != myself)
       {
        Destroy(myself);
       }
    }
    private void iconfinish()
    {
       if (null != myself)
       {
           Destroy(myself);
       }
    }

	void Start()
	{
		// GetComponentInChildren returns the first match found, so the count label, button,
		// texture and item slot must be the first of their type under this object.
		count_label = this.GetComponentInChildren<UILabel>();
		count_label.text = System.Convert.ToString(count);
        card_btn = this.GetComponentInChildren<UIButton>();
		card_animation = this.GetComponent<Animation>();
        itemtexture = GetComponentInChildren<UITexture>();
        // The icon name is appended to the Resources folder path; a missing asset leaves the
        // texture null.
        itemtexture.mainTexture = Resources.Load(resoursepath + icon) as Texture;
        // The click both requests the flip and fills the item slot; Update clears this handler
        // once it handles state 1, so it only fires before the reveal starts.
        card_btn.onClick.Add(new EventDelegate(() => {
            state = 1;

            Item _item = new Item(item , count);
            ItemSlot slot = GetComponentInChildren<ItemSlot> ();
            slot.SetItem (_item, true, ItemSlotType.None);
        }));
    }
    private void ShowTip()
    {
        GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UITip", false, false, false, false);

        if (obj != null)
        {
            var tip = obj.GetComponent<UIBattleTip>();
            BoxCollider c = UIButton.current.collider as BoxCollider;
            tip.setTip(UIBattleTip.Icontype.Item, item.ToString(), UIButton.current.transform, c.size, "", string.Empty);
        }
    }
    private void HideTip()
    {
        CUIWindow cuiWindow = Singleton<CUIManager>.Instance.LastWindow();

        if (null != cuiWindow)
        {
            UIBattleTip tip = cuiWindow.GetComponent<UIBattleTip>();
            if (null != tip)
            {
                tip.OnUndo();
            }
        }
    }
    // Update is called once per frame
    void Update () {

	switch (state) 
	{
	   case 0:
		break;
	   case 1:
        // Replaces the open click with press-and-hold tip handlers so later clicks do not re-run
        // the reveal.
        card_btn.onClick.Clear();
        card_btn.onPress.Add(new EventDelegate(() =>
            {
                opentip = true;
                ShowTip();
            }));
        card_btn.onPressOut.Add(new EventDelegate(() =>
        {
                if (opentip)
                {
                opentip = false;
                HideTip();
                Nowtime = 0;
                }
        }));
        state = 2;
        // Rank 3 and above get the blue flip clip; rank 2 and below get the plain one.
        if (rank > 2)
        {
        card_animation.CrossFade("summon_card01_reversal_blue");
        }
        else
        {
        card_animation.CrossFade("summon_card01_reversal");
        }
        sfx_reversal.SetActiveSafe(true);
		break;
	   case 2:
            // Stays in state 2 each frame until the flip clip stops playing.
            if (!card_animation.isPlaying)
            {
            itemname.gradientTop = name_prefab.gradientTop;
            itemname.gradientBottom = name_prefab.gradientBottom;
            if (null != itemname)
            {
            itemname.text = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(item, "Item_Name"));

            }
            // A new TweenAlpha starting at 0 fades the revealed name in.
            TweenAlpha tap = itemname.gameObject.AddComponent<TweenAlpha>();
            tap.from = 0;
            card_animation.CrossFade("summon_card01_reversal_loop");
            state = 3;
        }
		break;

	}
	
	}
    
}
