/*
 * Downloads the expired asset bundles behind a progress bar and closes once every asset has
 * arrived. Start collects the expired list and SetupAssetCaching starts a download whose listener
 * reports progress, per-asset errors and completion. On completion the failed assets become the
 * new list and are fetched again, automatically up to maxReloadCount times and then only after the
 * player confirms a dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAssetLoading : CUIWindow {
    /// <summary>
    /// Automatic retries before a confirmation dialog appears; with 5, a failing asset is tried six
    /// times in total before the first dialog, and the dialog's callback resets the count for
    /// another round.
    /// </summary>
    public int maxReloadCount = 5;

    private const float barStart = 0.05f;
    private const float barEnd = 0.97f;
    public UISlider slider;
    public GameObject labelSet;
    public UILabel label;
    public List<UILabel> numberLabel;

	private ABAssetModel assetModel;

    int reloadCount;
	int filefinishCount;

	List<string> expiredAssetList;
	List<string> failedAssetList;

    NumberSequence maxCountSeq, countSeq;

    bool isDownloadFinish;
    //==========================================================
	void Start(){
		slider.value = barStart;
		TweenAnimation = false;
        
		isDownloadFinish = false;

		expiredAssetList = ABAssetModel.GetExpiredAssets();
		SetupAssetCaching();
	}

	public override void Initialize(){
	}

	public override string GetPath(){ 
		return "UILocal/Prefabs/UIAssetLoading";
	}

	public override bool OnUndo(){
		return true;
	}

	void SetupAssetCaching(){
        reloadCount = 0;
		filefinishCount = 0;

		failedAssetList = new List<string>();
		label.text = string.Format(Localization.Get("LS103"), filefinishCount, expiredAssetList.Count);
        SetupNumberLable(expiredAssetList.Count);
        
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(OnLoadAssetError);
		listener.onLoadProgress = new ABAssetModel.Listener.FnProgressHandler(OnLoadAssetProgress);
		listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadAssetComplete);
		DownloadAssets(expiredAssetList, listener);
	}

	void DownloadAssets(List<string> assetList, ABAssetModel.Listener listener){

        // Offline, the reconnect UI retries this same call with the same list and listener.
        if (!CWebCommon.IsConnectedToInternet) {
            Singleton<CUIManager>.Instance.UIReconnect(() => { DownloadAssets(assetList, listener); });
            return;
        }

        // Without asset bundles nothing is downloaded; completion is reported at once with no
        // failures, which closes the window.
        if (Singleton<Main>.Instance.IsAssetBundleEnabled) {
            assetModel = new ABAssetModel();
            assetModel.WorkerCount = 5;
            assetModel.StartCaching(assetList, listener);
        }
        else {
            listener.onLoadComplete(assetList.Count);
        }
	}
    //==========================================================
	void OnLoadAssetProgress(int index, float progress){
        filefinishCount++;

        const float BarTotal = 0.92f;
        // Maps progress 0..1 onto 0.05..0.97, so progress 0.5 gives 0.92 * 0.5 + 0.05 = 0.51.
        slider.value = BarTotal * progress + barStart;
        countSeq.SetupValue(filefinishCount);
        label.text = string.Format(Localization.Get("LS103"), filefinishCount, expiredAssetList.Count);
	}

	void OnLoadAssetError(int index, string error){
		// The index points into expiredAssetList, the list passed to the current download.
		failedAssetList.Add(expiredAssetList[index]);
	}

	void OnLoadAssetComplete(int index){
		if(failedAssetList.Count == 0){
			OnDownloadFinish();
		}else{
			Debug.LogWarning(string.Format("Failed to download Asset : {0}.", string.Join(",", failedAssetList.ToArray())));
			if(reloadCount < maxReloadCount){
				SetupReloadFailAsset();
                reloadCount++;
			}else{
				Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("LS100"), Localization.Get("LS101"), Localization.Get("LS102"),
				                                            new EventDelegate(()=>{
                                                reloadCount = 0;
																SetupReloadFailAsset();
				}));
			}
		}
	}

	void SetupReloadFailAsset(){
		// The failed names are copied into expiredAssetList before failedAssetList is cleared, so
		// error indices from the next round resolve against the retried list.
		filefinishCount = 0;
		expiredAssetList.Clear();
		expiredAssetList.AddRange(failedAssetList);
		failedAssetList.Clear();

		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(OnLoadAssetError);
		listener.onLoadProgress = new ABAssetModel.Listener.FnProgressHandler(OnLoadAssetProgress);
		listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadAssetComplete);
		DownloadAssets(expiredAssetList, listener);
	}

    /// <summary>
    /// Needs at least three labels, set to the opening parenthesis, slash and closing parenthesis
    /// around the count sequences.
    /// </summary>
    void SetupNumberLable(int maxCount){
        numberLabel[0].text = "(";
        numberLabel[1].text = "/";
        numberLabel[2].text = ")";
        
        maxCountSeq = NumberSequence.Show(labelSet, Vector3.zero);
        countSeq = NumberSequence.Show(labelSet, Vector3.zero);
        maxCountSeq.Init(maxCount, 24, label.depth, true);
        countSeq.Init(maxCount, 24, label.depth);
        countSeq.SetupValue(0);


        // Labels start at the main label's right half-width and sit one sequence length apart;
        // countSeq takes the slash's position and maxCountSeq the closing parenthesis's.
        Vector3 pos = label.transform.localPosition;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(labelSet.transform, label.transform);
        pos.x += bounds.size.x / 2;
        
        int length = maxCountSeq.SequenceLength;
        int total = 0;
        
        for(int i = 0; i < numberLabel.Count; i++){
            Vector3 p = pos;
            p.x += i*length;
            numberLabel[i].transform.localPosition = p;

            bounds = NGUIMath.CalculateRelativeWidgetBounds(numberLabel[i].parent.transform, numberLabel[i].transform);
            total += Convert.ToInt32(bounds.size.x);
        }

        countSeq.transform.localPosition = numberLabel[1].transform.localPosition;
        maxCountSeq.transform.localPosition = numberLabel[2].transform.localPosition;
        
        // The set shifts left by half of the summed label widths plus two sequence lengths: widths
        // 10, 10, 10 and length 30 give total 90 and a shift of 45.
        total += length*2;
        
        Vector3 lp = labelSet.transform.localPosition;
        lp.x -= total/2;
        labelSet.transform.localPosition = lp;
    }

    void OnDownloadFinish(){
		assetModel = null;
        // Marking the finish stops OnDestroy from cancelling downloads that already completed.
        isDownloadFinish = true;
        OnClose();
    }

    void OnDestroy(){
        if(!isDownloadFinish)
            ABAssetModel.CancelAll();
    }
    //==========================================================
}
