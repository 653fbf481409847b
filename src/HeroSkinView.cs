/*
 * Shows a row of hero skin slots and keeps the centered one marked as the current selection.
 * SetView must be called first. It stores the callbacks and id lists and sets the panel depth. It
 * then picks a layout from the id count: one fixed slot for one id, two fixed slots for two, and
 * otherwise a wrapping carousel whose slots are refilled from the id list as they wrap. In the
 * carousel, a drag, a tap on a slot or the starting index jump ends in a spring animation. When it
 * settles, CardToCenter marks the centered slot and fires the main-index and refresh callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroSkinView : MonoBehaviour {
    public UIWrapContent _wrapcontent;
    public UIScrollView _scrollview;
    public SpringPanel _springpanel;
    /// <summary>
    /// The single layout uses slot 1 of this list, and the two-id layout uses slots 1 and 2.
    /// </summary>
    public List<UIHeroSkinSlot> oblist = new List<UIHeroSkinSlot>();
    public BoxCollider _boxcollider;
    private System.Action _callbackbuy = null;
    private System.Action _refreshui = null;
    private System.Action _setMainIndex = null;
    private System.Action<bool> _setResetCheck = null;
    /// <summary>
    /// Ids the player already has; a slot whose id is found here is set up as owned.
    /// </summary>
    private List<int> _hadlist = new List<int>();
    /// <summary>
    /// Ids being shown. The count chooses the layout and is the modulus that folds wrap indices
    /// into list positions.
    /// </summary>
    private List<int> _datalist = new List<int>();
    private UIPanel _up = null;
    /// <summary>
    /// ClickMove overwrites this with the id count before using it as a modulus, so the inspector
    /// value matters only until the first tap.
    /// </summary>
    public int maxcount = 3;
    private int _oriheroID = 0;
    private int _depth = 0;
    private int _obID = 0;
    private int _uiType = 0;
    /// <summary>
    /// Starting position from the caller; SetViewIndex rewrites it in place into an offset counted
    /// in items.
    /// </summary>
    private int _index = 0;
    private bool _setindex = false;
    /// <summary>
    /// While set, CardToCenter leaves slot colliders off, so taps can't move the carousel.
    /// </summary>
    private bool _newguide = false;

    public void SetView(System.Action callbackbuy, List<int> datalist, int d, int type, int index, List<int> hadlist, System.Action refreshui , int oriheroID, bool setindex, System.Action setmainindex, System.Action<bool> setresetcheck, bool newguide)
    {
        _newguide = newguide;
        gameObject.SetActiveSafe(true);
        
        if (_up == null)
        {
            _up = GetComponent<UIPanel>();
        }

        _up.depth = d;

        _setMainIndex = setmainindex;
        _setResetCheck = setresetcheck;

        _setindex = setindex;
        _refreshui = refreshui;
        _callbackbuy = delegate () {
            callbackbuy();
        };
        _index = index;
        _depth = d;
        _uiType = type;
        _oriheroID = oriheroID;
        // Both lists are stored by reference, so the caller's later changes to them show up here.
        _datalist = datalist;
        _hadlist = hadlist;
   
        // One id gets the fixed single layout and two get the fixed pair. Any other count, zero
        // included, goes to the carousel.
        switch (datalist.Count)
        {
            case 1:
                Setone();
                break;
            case 2:
                SetTwo();
                break;
            case 3:
                Setthree();
                break;
            default:
                Setthree();
                break;
        }

        Singleton<CUIManager>.Instance.SetSoftClipSfx(_scrollview.gameObject.GetComponent<UIPanel>());
    }
    
    private void Setone()
    {
        // Every slot except index 1 is hidden, and that one is moved to a fixed spot with
        // scrolling switched off, since one id needs no carousel.
        for (int i = 0; i < oblist.Count; i++)
        {
            if(i != 1)
            {
                oblist[i].gameObject.SetActiveSafe(false);
            }
        }
        oblist[1].transform.localPosition = new Vector3(-285f, 65f, 0f);
        _scrollview.enabled = false;
        _wrapcontent.enabled = false;

        UIHeroSkinSlot  temp = oblist[1];

        if (_uiType == (int)UIHeroSkin.EType.SHINE)
        {
            // Unlike the other layouts, null is passed where they pass the buy callback, and the
            // flag they look up in _hadlist is fixed to true.
            temp.SettingUI(null, _datalist[0], _depth, 1, true, _uiType, false, 0, _setResetCheck, ClickMove);
        }
        else
        {
            temp.SettingUI(null, _datalist[0], _depth, 1, true, _uiType, false, 0, _setResetCheck, ClickMove);
        }
    }
    /// <summary>
    /// 갯수 2개
    /// </summary>
    private void SetTwo()
    {
        UIHeroSkinSlot temp;

        int _heroid01 = 0;
        int _heroid02 = 0;


        //이후 리스트에있는걸 나누어줍니다
        _heroid01 = _datalist[0];
        _heroid02 = _datalist[1];

        bool _ishad = false;
        // Within its range the loop hides positions 0 and 3 and fills 1 and 2 with the first and
        // second id, at x -230 and 18 with pa1 and pa2 scaled to 1.1.
        for (int i = 0; i < oblist.Count - 1; i++)
        {

            _ishad = false;

            if(i == 0|| i == 3)
            {
                oblist[i].gameObject.SetActiveSafe(false);
            }

            if (i == 1)
            {
                int _limit = CommonData.Instance.mHeroTable.GetValue<int>(_heroid01, "VipSkinLimit", 0);
                temp = oblist[i];

                // For SHINE the slot is keyed by the skin id itself. For other types it gets
                // _oriheroID and the id is passed separately, the same split the carousel uses.
                if (_uiType == (int)UIHeroSkin.EType.SHINE)
                {
                    if (_hadlist.Contains(_heroid01))
                    {
                        _ishad = true;
                    }
                    temp.SettingUI(_callbackbuy, _heroid01, _depth, i, _ishad, _uiType, true, 0, _setResetCheck, ClickMove);
                }
                else
                {
                   
                    if (_hadlist.Contains(_datalist[0]))
                        {
                            _ishad = true;
                        }
                        
                        temp.SettingUI(_callbackbuy, _oriheroID , _depth, i, _ishad, _uiType, true,_datalist[0], _setResetCheck , ClickMove);
                    
                }

                oblist[i].gameObject.transform.localPosition = new Vector3(-230f, 0f, 0f);
                oblist[i].pa1.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                oblist[i].pa2.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            if (i == 2)
            {
                int _limit = CommonData.Instance.mHeroTable.GetValue<int>(_heroid02, "VipSkinLimit", 0);
                temp = oblist[i];

                if (_uiType == (int)UIHeroSkin.EType.SHINE)
                {
                    if (_hadlist.Contains(_heroid02))
                    {
                        _ishad = true;
                    }
                    temp.SettingUI(_callbackbuy, _heroid02, _depth, i, _ishad, _uiType, true, 0, _setResetCheck, ClickMove);
                }
                else
                {
                    if (_hadlist.Contains(_datalist[1]))
                    {
                        _ishad = true;
                    }
                    temp.SettingUI(_callbackbuy, _oriheroID, _depth, i, _ishad, _uiType, true, _datalist[1], _setResetCheck, ClickMove);
                }


                oblist[i].gameObject.transform.localPosition = new Vector3(18f, 0f, 0f);
                oblist[i].pa1.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                oblist[i].pa2.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            }

        }
    }

    /// <summary>
    /// 갯수 3개 
    /// </summary>
    private void Setthree()
    {
        bool had = false;
        // Slots hidden by an earlier single or pair layout are shown again and scrolling is
        // re-enabled, so a reused view can switch back to the carousel.
        for (int i = 0; i < oblist.Count; i++)
        {
            oblist[i].gameObject.SetActiveSafe(true);
        }
        _scrollview.enabled = true;
        _wrapcontent.enabled = true;
        _wrapcontent.scaleRate = 0.8f;

        // Runs when the wrap content gives a slot a new virtual index, which can run past either
        // end of the list and is folded back into it.
        _wrapcontent.onInitializeItem = delegate (GameObject go, int Wrap, int index)
        {
            // had is captured by the closure and reset on each call, so one owned id doesn't leave
            // the next slot marked as owned.
            had = false;
            UIHeroSkinSlot temp = go.GetComponent<UIHeroSkinSlot>();
            int number = 0;
            // Index 0 skips the modulo. With 3 ids, index -4 gives -4 % 3 = -1 in C#, so 3 is
            // added to reach 2; index 5 gives 2 directly.
            if (index != 0)
            {
                number = (Mathf.Abs(index % _datalist.Count >= 0 ? index % _datalist.Count : index % _datalist.Count + _datalist.Count));
            }

            if (_uiType == (int)UIHeroSkin.EType.SHINE)
            {
                if (_hadlist.Contains(_datalist[number]))
                {
                    had = true;
                }
                temp.SettingUI(_callbackbuy, _datalist[number], _depth, number, had, _uiType, false, 0, _setResetCheck, ClickMove);
            }
            else
            {
                if (_hadlist.Contains(_datalist[number]))
                {
                    had = true;
                }
                temp.SettingUI(_callbackbuy, _oriheroID, _depth, number, had, _uiType, false, _datalist[number], _setResetCheck, ClickMove);
            }

        };
        _wrapcontent.Init();

        // Without a preset index the strip is reset and then sprung to _index; with one it only
        // recenters where it stands.
        if (!_setindex)
        {
            _scrollview.ResetPosition();
            SetViewIndex();
        }
        else
        {

            CardToCenter();
        }
        // Each drag ends with a recenter, so the strip comes to rest by CenterDiffPos on the
        // centered slot.
        _scrollview.onDragFinished = delegate ()
        {
            CardToCenter();        
        };
    }

    /// <summary>
    /// Handles a tap on the slot at list position number by springing the strip one item toward it
    /// and recentering when the spring ends.
    /// </summary>
    private void ClickMove(int number)
    {
        if(_datalist.Count == 1)
        {
            return;
        }

        maxcount = _datalist.Count;

        int index = (_wrapcontent.CenterIndex % maxcount);
        if (index < 0) index += maxcount;

        // The sign of the gap picks the direction, and the two wrap cases make the last and first
        // positions neighbours. With 3 ids, center 2 and a tap on 0 gives 2, but it is forced to
        // -1, so the strip moves by minus one item.
        int changevalue = index - number;

        if (index == maxcount -1 && number == 0)
        {
            changevalue = -1;
        }
        if (index == 0 && number == maxcount -1 )
        {
            changevalue = 1;
        }
       

        if (changevalue < 0)
        {
            // The move is exactly one itemSize whatever the size of the gap.
            _springpanel.target = _scrollview.transform.localPosition - new Vector3(_wrapcontent.itemSize, 0, 0) + _wrapcontent.CenterDiffPos;
        }
        else
        {
            _springpanel.target = _scrollview.transform.localPosition + new Vector3(_wrapcontent.itemSize, 0, 0) + _wrapcontent.CenterDiffPos;
        }
        _springpanel.enabled = true;

        _springpanel.onFinished =delegate ()
        {
            CardToCenter();         
        };

        // Colliders stay off during the spring so further taps are ignored until CardToCenter
        // turns them back on.
        for (int i = 0, max = oblist.Count; i < max; i++)
        {
                oblist[i].setCollider(false);
        }
    }

    private void CardToCenter()
    {
        if (_datalist.Count == 1)
        {
            return;
        }

        // onFinished is cleared so this recenter does not call CardToCenter again when it ends,
        // which the handlers set by ClickMove and SetViewIndex would otherwise do.
        _springpanel.target = _scrollview.transform.localPosition + _wrapcontent.CenterDiffPos;
        _springpanel.strength = 20f;
        _springpanel.onFinished = delegate ()
        {
           
        };
        _springpanel.enabled = true;

        // Folded the same way as in the item callback, so it matches the number each slot was
        // given there.
        int _number = _wrapcontent.CenterIndex;

        if (_number != 0)
        {
            _number = (Mathf.Abs(_number % _datalist.Count >= 0 ? _number % _datalist.Count : _number % _datalist.Count + _datalist.Count));
        }



        for (int i = 0, max = oblist.Count; i < max; i++)
        {

            if (!_newguide)
            {
                oblist[i].setCollider(true);
            }

            if (oblist[i].number == _number)
            {
                oblist[i].setActive(true);
            }
            else
            {
                oblist[i].setActive(false);
            }

            oblist[i].main_Btn.gameObject.SetActive(true);
        }

        // Both callbacks run on every recenter, so SetView must have supplied them or these calls
        // throw.
        _setMainIndex();
        _refreshui();
    }
    /// <summary>
    /// Marks every slot inactive and leaves colliders and buttons as they are.
    /// </summary>
    public void clearactive()
    {
        for(int i = 0, max = oblist.Count; i < max; i++)
        {
           
            oblist[i].setActive(false);

        }
    }
    /// <summary>
    /// Turns colliders off, springs the strip from its current position by the requested index, and
    /// calls CardToCenter when it settles.
    /// </summary>
    public void SetViewIndex()
    {
        for (int i = 0, max = oblist.Count; i < max; i++)
        {
            oblist[i].setCollider(false);

        }



        // Turns the caller's index into an item offset: 0 becomes -1, 1 becomes 0 and any other n
        // becomes n-1. For example, index 3 sets the target 2 * itemSize to the left, and index 0
        // sets it one itemSize to the right.
        if (_index == 0)
        {
            _index = -1;
        }
        else if (_index == 1)
        {
            _index = 0;
        }
        else
        {
            _index = _index - 1;
        }

        
        _springpanel.target = new Vector3(_scrollview.transform.localPosition.x - (_wrapcontent.itemSize * _index), _scrollview.transform.localPosition.y, _scrollview.transform.localPosition.z);
        _springpanel.strength = 20f;
        _springpanel.onFinished = delegate ()
        {
            CardToCenter();
        };
        _springpanel.enabled = true;
    }

    /// <summary>
    /// Returns the centered slot's position in the id list. For example, CenterIndex -1 with 4 ids
    /// gives -1 + 4 = 3.
    /// </summary>
    public int GetCenterIndex()
    {
        int _centerindex = _wrapcontent.CenterIndex;
        // The empty check comes before the modulo, which would throw on a count of zero.
        if (_datalist.Count == 0)
        {
            return 0;
        }

        _centerindex = (Mathf.Abs(_centerindex % _datalist.Count >= 0 ? _centerindex % _datalist.Count : _centerindex % _datalist.Count + _datalist.Count));

        return _centerindex;
    }

    private void ChangePosTwo(int click)
    {
        _index = click -1;
        _refreshui();
        for (int i = 1; i < oblist.Count - 1; i++)
        {
            if (i == click)
            {
                oblist[i].setActive(true);
            }
            else
            {
                oblist[i].setActive(false);
            }
        }
        
    }

    private void ChangePos(int click)
    {

    }

    private bool CheckLimit(int _heroID)
    {
        int _limit = CommonData.Instance.mHeroTable.GetValue<int>(_heroID, "VipSkinLimit", 0);
        //내 VIP정보로 내가 구매할 수 있는지의 여부, 최소한의 Vip수치를 clear해줘야함
        if (Singleton<MainPlayer>.Instance.VIP >= _limit)
        {
            return false;
        }
        else
        {
            return true;
        }

    }





}
