/*
 * Lays out one block of skin text entries in an NGUI grid, with an optional coloured title, at a
 * given vertical offset. It returns the offset where the next block should start, so a caller can
 * stack blocks by passing each returned value in as the next baseh. Grid layout is deferred to the
 * end of the frame by a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroSkinTextPrefab : MonoBehaviour 
{
	public UISkinText _mytext;
	public UIGrid _mygrid;

	public UILabel _title_Text;
	/// <summary>
	/// Running vertical offset, moving downward (more negative) as rows are added, starting from
	/// baseh.
	/// </summary>
	int height;
	public int add = 10;
	/// <summary>
	/// In count mode one entry showing titlename is added with no title, and the returned height
	/// stays at baseh. Otherwise the title costs 29, each string 24, then add. Example: usetitle
	/// with 3 strings, add 10 and baseh 0 gives 0 - 29 - 72 - 10 = -111.
	/// </summary>
	public int SettingUI(bool count,bool usetitle,string titlename,List<string> stringlist,bool checkhad,int baseh , bool select)
	{
		this.gameObject.transform.localPosition = new Vector3(0,(float)baseh);
		height = baseh;
		this.gameObject.SetActiveSafe(true);
		GameObject item = null;
		UISkinText itemtext = null;
		if(count)
		{
			_title_Text.gameObject.SetActiveSafe(false);
			this._mygrid.gameObject.transform.localPosition = new Vector3(59,0,0);
			item = NGUITools.AddChild(this._mygrid.gameObject, this._mytext.gameObject);
            item.SetActiveSafe(true);
			itemtext = item.GetComponent<UISkinText>();
			itemtext.SettingUI(false,select,titlename);
		}
		else
		{
			if(usetitle)
			{
                if (select || checkhad)
                {
                    // Wraps the title in an NGUI colour tag, using one colour when selected or
                    // owned and another otherwise.
                    this._title_Text.text = "[00bbff]" + titlename + "[-]";
                }
                else
                {
                    this._title_Text.text = "[777777]" + titlename + "[-]";
                }

				this._mygrid.gameObject.transform.localPosition = new Vector3(59,-15,0);
				height -= 28+1;
			}
			else
			{
				this._title_Text.gameObject.SetActiveSafe(false);
				this._mygrid.gameObject.transform.localPosition = new Vector3(59,0,0);
			}
			for(int i = 0; i < stringlist.Count; i++)
			{
				item = NGUITools.AddChild(this._mygrid.gameObject, this._mytext.gameObject);
                item.SetActiveSafe(true);
				itemtext = item.GetComponent<UISkinText>();
				itemtext.SettingUI(checkhad,select,stringlist[i]);
				height -=24;
			}
			height -= add;
		}

		// Reposition runs at the end of the frame, after the children added above exist.
		StartCoroutine(timestop());
		return height;
}
	IEnumerator timestop()
	{
		yield return new WaitForEndOfFrame();
		_mygrid.Reposition();
	}
}
