/*
 * Loads the common data tables and the localization table while animating a progress bar. Each
 * part has a Done flag set when its load ends and an OK flag set when it succeeded;
 * CheckLoadingProcess waits on both Done flags, then either links and parses the tables and
 * closes, or offers a retry dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITableLoading : CUIWindow {
    private const float barStart = 0.05f;
    private const float barEnd = 0.97f;
    public UISlider slider;
    public UILabel label;

    bool isCommonDataDone;
    bool isLocalzicationDone;
    bool isCommonDataOK;
    bool isLocalzicationOK;

    List<string> failLoadingTable;
    //==========================================================
    float BarTotal {
        get { return 0.92f; }
    }

    public override void Initialize() {
        TweenAnimation = false;
    }

    //Get window prefab path
    public override string GetPath() { return "UILocal/Prefabs/UITableLoading"; }

    public override bool OnUndo() {
        return true;
    }

    void Start() {
        isCommonDataDone = false;
        isLocalzicationDone = false;

        isCommonDataOK = false;
        isLocalzicationOK = false;

        label.text = Localization.Get("LS104");

        LoadTable();
    }

    void LoadTable() {
        slider.value = barStart;

        failLoadingTable = new List<string>();

        // Only parts not yet OK are reloaded; a part that succeeded keeps Done true, so on retry
        // the wait depends only on the reloaded part.
        if(!isCommonDataOK) {
            isCommonDataDone = false;
            CommonData.Instance.ResetAssetBundleTables();
            CommonData.Instance.OnLoadTableFinish = OnLoadTableFinish;
            CommonData.Instance.OnLoadTableError = OnLoadTableError;
            CommonData.Instance.LoadDataFromCache(true);
        }

        if(!isLocalzicationOK) {
            isLocalzicationDone = false;
            LocalizationEx.LoadAssetBundleTable(delegate(bool isDone) {
                isLocalzicationDone = true;
                isLocalzicationOK = isDone;
            }, true);
        }

        StartCoroutine("CheckLoadingProcess");
        StartCoroutine("ProcessLoadingBar");
    }

    void OnLoadTableError(string tableName) {
        failLoadingTable.Add(tableName);
    }

    void OnLoadTableFinish() {
        isCommonDataDone = true;
        // Success means no table reported an error since LoadTable cleared the failure list.
        isCommonDataOK = failLoadingTable.Count <= 0;        
    }

    IEnumerator CheckLoadingProcess() {
        while(!isCommonDataDone || !isLocalzicationDone) {
            yield return null;
        }

        if(isCommonDataOK && isLocalzicationOK) {
            LocalizationEx.ReloadTableFiles();
            // The window waits for Main to flag the parsed data, then waits 0.4 seconds more
            // before closing.
            CommonData.Instance.MakeAssociation(new System.Action(()=>{
                Singleton<Main>.Instance.ParseTableDatas();
            }), true);
            while(!Singleton<Main>.Instance.IsTableDataParsed){
                yield return null;
            }
            yield return new WaitForSeconds(0.4f);
            OnClose();
        }
        else {
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("LS100"), Localization.Get("LS101"), Localization.Get("LS102"), 
                                                       new EventDelegate(()=>{
                LoadTable();
            }));

            // Stops the bar coroutine too; the dialog's retry calls LoadTable, which restarts
            // both.
            StopAllCoroutines();
        }
    }

    IEnumerator ProcessLoadingBar() {
        while(true) {
            yield return new WaitForSeconds(0.2f);

            // Each 0.2-second tick adds 0.04 * 0.92 = 0.0368, capped at 0.97, so from 0.05 the cap
            // is reached after 25 ticks, about 5 seconds.
            slider.value = Mathf.Min(slider.value + 0.04f * BarTotal, barEnd);

            if(isCommonDataDone && isLocalzicationDone) {
                slider.value = barEnd;
                break;
            }

            // Once one part is done, the bar jumps to at least 0.5 * 0.92 + 0.05 = 0.51.
            if(isCommonDataDone || isLocalzicationDone) {
                slider.value = Mathf.Max(slider.value, 0.5f * BarTotal + barStart);
            }
        }
    }    

    protected override void OnDestroy() {
        StopAllCoroutines();
        base.OnDestroy();
    }
    //==========================================================
}
