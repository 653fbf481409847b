/// <summary>
/// Reads bsc animation data from JSON into a table keyed by action name. Each BscFullData holds one
/// BscData per data type, and each BscData holds BscFrameData entries. The frame, IP1–IP16,
/// FP1–FP10 and SP1–SP5 fields of those entries come from keys such as "frame", "IP3" or "SP1". At
/// run time an animation event names the action in stringParameter and packs the data and frame
/// indices into intParameter with CreatIntParameter; GetBscFrameData unpacks them to return the
/// stored frame. Brace-scanning helpers split {key=value,...} text into groups and parse a group
/// into mTempData.
/// </summary>
public class BscFrameData {
    public bool isFlyItem;

    /// <summary>
    /// Null until a "frame" key is parsed, unlike Frame, which stays 0. Both receive the same
    /// value.
    /// </summary>
    public System.Nullable<float> frame;

    /// <summary>
    /// Slot k-1 holds the value for key IPk. A null slot marks a parameter absent from the data,
    /// while the IP fields default to 0.
    /// </summary>
    public System.Nullable<int>[] ip = new System.Nullable<int>[16];

    public System.Nullable<float>[] fp = new System.Nullable<float>[10];

    public string[] sp = new string[5];

    public float Frame;

    public int IP1;

    public int IP2;

    public int IP3;

    public int IP4;

    public int IP5;

    public int IP6;

    public int IP7;

    public int IP8;

    public int IP9;

    public int IP10;

    public int IP11;

    public int IP12;

    public int IP13;

    public int IP14;

    public int IP15;

    public int IP16;

    public float FP1;

    public float FP2;

    public float FP3;

    public float FP4;

    public float FP5;

    public float FP6;

    public float FP7;

    public float FP8;

    public float FP9;

    public float FP10;

    public string SP1;

    public string SP2;

    public string SP3;

    public string SP4;

    public string SP5;

    public BscFrameData() {
    }
}

public class ErrorLog {
    public int BscFullDataIndex;

    public string CurrentBscFileName = string.Empty;

    public ErrorLog() {
    }
}

public class BscData {
    public BscDataType mDataType;

    public System.Collections.Generic.List<BscFrameData> mFrameDataList = new System.Collections.Generic.List<BscFrameData>();

    public BscData() {
    }
}

public class BscFullData {
    public string mActionName;

    public System.Collections.Generic.List<BscData> mDataList = new System.Collections.Generic.List<BscData>();

    public string STakeName {
        get { return mActionName; }
    }

    /// <summary>
    /// These read the first frame of the first data entry, whatever its type. An action with no
    /// data entries, or with no frames there, makes the List indexer throw.
    /// </summary>
    public string TakeName {
        get { return mDataList[0].mFrameDataList[0].SP1; }
    }

    public float CustomPoseLength {
        get { return mDataList[0].mFrameDataList[0].FP1; }
    }

    public float UsingTime {
        get { return mDataList[0].mFrameDataList[0].FP2; }
    }

    public float LoopingTime {
        get { return mDataList[0].mFrameDataList[0].FP3; }
    }

    public BscFullData() {
    }
}

public class BscDataParser {
    /// <summary>
    /// Encodes two indices in one event int. CreatIntParameter(2, 5) gives 2005, which
    /// GetBscFrameData splits back into data 2 and frame 5. A frame index of 1000 or more would
    /// spill into the data index.
    /// </summary>
    private const int intParameterMultiplier = 1000;

    private BscFullData mTempFullData;

    /// <summary>
    /// Target list for _ParseFrameData(string), which adds its parsed frame here. It has to hold a
    /// BscData before that method runs.
    /// </summary>
    private BscData mTempData;

    private System.Collections.Generic.List<string> mTempFrameDataStringList = new System.Collections.Generic.List<string>();

    private ErrorLog FileErrorLog = new ErrorLog();

    public System.Collections.Generic.List<BscData> m_DataList = new System.Collections.Generic.List<BscData>();

    public System.Collections.Generic.Dictionary<string, BscFullData> mFullDataList = new System.Collections.Generic.Dictionary<string, BscFullData>();

    public BscDataParser() {
    }

    public int CreatIntParameter(int i, int j) {
        return i * intParameterMultiplier + j;
    }

    public BscFrameData GetBscFrameData(UnityEngine.AnimationEvent evt) {
        // Negative or out-of-range indices are not checked, so the list indexers at the end throw
        // for a bad intParameter.
        int dataIndex = evt.intParameter / intParameterMultiplier;
        int frameIndex = evt.intParameter % intParameterMultiplier;
        BscFullData fullData;
        // The lookup uses the table of CommonData.Instance.BscData. An unknown name is logged and
        // yields an empty BscFrameData instead of null.
        if (!CommonData.Instance.BscData.mFullDataList.TryGetValue(evt.stringParameter, out fullData)) {
            DebugFight.LogError("TakeName : " + evt.stringParameter + " is not exist .");
            return new BscFrameData();
        }
        return fullData.mDataList[dataIndex].mFrameDataList[frameIndex];
    }

    public void ClearAll() {
        mFullDataList.Clear();
    }

    /// <summary>
    /// Finds the first '{' at or after stIndex, then counts nesting until depth returns to zero,
    /// leaving dataEdIndex on the matching '}'. For "x{a{b}}" from 0 that gives start 1 and end 6.
    /// Either failure logs and returns false.
    /// </summary>
    private bool _ParseFrameDataStartAndEndIndex(string text, int stIndex, ref int dataStIndex, ref int dataEdIndex) {
        dataStIndex = text.IndexOf('{', stIndex);
        if (dataStIndex < 0) {
            DebugFight.Log("ERROR:Parser can't get frame data start");
            return false;
        }
        bool found = false;
        int depth = 0;
        dataEdIndex = dataStIndex;
        while (dataEdIndex < text.Length) {
            if (text[dataEdIndex] == '{') {
                depth++;
            } else if (text[dataEdIndex] == '}') {
                depth--;
                if (depth <= 0) {
                    found = true;
                    break;
                }
            }
            dataEdIndex++;
        }
        if (!found) {
            DebugFight.Log("ERROR:Parser can't get frame data end");
        }
        return found;
    }

    /// <summary>
    /// Splits the span from stIndex to edIndex, inclusive, into brace groups that close at depth
    /// zero, separated by top-level commas. Each group is stored trimmed in
    /// mTempFrameDataStringList. For "{x=1}, {y=2}" with 0 and 11 it stores "{x=1}" and "{y=2}",
    /// since the space after the comma is trimmed away.
    /// </summary>
    private bool _ParseFrameDataStringToList(string text, int stIndex, int edIndex) {
        if (edIndex <= stIndex) {
            return false;
        }
        mTempFrameDataStringList.Clear();
        bool opened = false;
        bool added = false;
        int depth = 0;
        int itemStart = stIndex;
        for (int i = stIndex; i <= edIndex; i++) {
            if (text[i] == '{') {
                opened = true;
                depth++;
            } else if (text[i] == '}') {
                depth--;
                // added blocks a second group within the same comma-separated item, so only the
                // first group before the next comma is kept.
                if (depth == 0 && opened && !added) {
                    mTempFrameDataStringList.Add(text.Substring(itemStart, i - itemStart + 1).Trim());
                    added = true;
                }
            } else if (text[i] == ',') {
                added = false;
                if (depth == 0) {
                    itemStart = i + 1;
                }
            }
        }
        return true;
    }

    private void _ParseFrameData(string text) {
        // Drops the first and last characters, the surrounding braces, then reads comma-separated
        // key=value pairs. A pair without exactly one '=' throws FormatException. A pair that
        // fails to parse is logged and the frame is not added.
        string content = text.Substring(1, text.Length - 2);
        string[] pairs = content.Split(new char[] { ',' });
        BscFrameData data = new BscFrameData();
        bool hasError = false;
        foreach (string pair in pairs) {
            string[] parts = pair.Split(new char[] { '=' });
            if (parts.Length != 2) {
                DebugFight.Log("Split error");
                throw new System.FormatException("Split error");
            }
            if (!_ParseFrameData(parts[0].Trim(), parts[1].Trim(), data, false)) {
                DebugFight.Log("Parse frame data error");
                hasError = true;
                break;
            }
        }
        if (!hasError) {
            mTempData.mFrameDataList.Add(data);
        }
    }

    private bool _ParseFrameDataIntValue(string strVar, string strValue, BscFrameData data) {
        int index = 0;
        if (!int.TryParse(strVar.Substring(2), out index)) {
            return false;
        }
        int value = 0;
        if (!int.TryParse(strValue, out value)) {
            return false;
        }
        // Only IP1 to IP16 are accepted, and the number after the two-letter prefix picks the
        // field. "IP3" with "42" sets both IP3 and ip[2] to 42.
        if (index <= 0 || index > 16) {
            return false;
        }
        switch (index) {
        case 1:
            data.IP1 = value;
            break;
        case 2:
            data.IP2 = value;
            break;
        case 3:
            data.IP3 = value;
            break;
        case 4:
            data.IP4 = value;
            break;
        case 5:
            data.IP5 = value;
            break;
        case 6:
            data.IP6 = value;
            break;
        case 7:
            data.IP7 = value;
            break;
        case 8:
            data.IP8 = value;
            break;
        case 9:
            data.IP9 = value;
            break;
        case 10:
            data.IP10 = value;
            break;
        case 11:
            data.IP11 = value;
            break;
        case 12:
            data.IP12 = value;
            break;
        case 13:
            data.IP13 = value;
            break;
        case 14:
            data.IP14 = value;
            break;
        case 15:
            data.IP15 = value;
            break;
        case 16:
            data.IP16 = value;
            break;
        }
        data.ip[index - 1] = value;
        return true;
    }

    private bool _ParseFrameDataFloatValue(string strVar, string strValue, BscFrameData data) {
        int index = 0;
        if (!int.TryParse(strVar.Substring(2), out index)) {
            return false;
        }
        float value = 0f;
        if (!float.TryParse(strValue, out value)) {
            return false;
        }
        if (index <= 0 || index > 10) {
            return false;
        }
        switch (index) {
        case 1:
            data.FP1 = value;
            break;
        case 2:
            data.FP2 = value;
            break;
        case 3:
            data.FP3 = value;
            break;
        case 4:
            data.FP4 = value;
            break;
        case 5:
            data.FP5 = value;
            break;
        case 6:
            data.FP6 = value;
            break;
        case 7:
            data.FP7 = value;
            break;
        case 8:
            data.FP8 = value;
            break;
        case 9:
            data.FP9 = value;
            break;
        case 10:
            data.FP10 = value;
            break;
        }
        data.fp[index - 1] = value;
        return true;
    }

    private bool _ParseFrameDataStringValue(string strVar, string strValue, BscFrameData data, bool isFlyItem) {
        // Unlike the int and float cases this uses int.Parse, so a non-numeric suffix such as
        // "SPx" throws instead of returning false.
        int index = int.Parse(strVar.Substring(2));
        string value = strValue.Trim(new char[] { '"' });
        if (index <= 0 || index > 5) {
            DebugFight.Log("ERROR:" + index);
            return false;
        }
        switch (index) {
        case 1:
            // For FlyItem data the first two slots are swapped: "SP1" fills the SP2 field and
            // "SP2" fills SP1, while sp[] keeps the key order.
            if (isFlyItem) {
                data.SP2 = value;
            } else {
                data.SP1 = value;
            }
            break;
        case 2:
            if (isFlyItem) {
                data.SP1 = value;
            } else {
                data.SP2 = value;
            }
            break;
        case 3:
            data.SP3 = value;
            break;
        case 4:
            data.SP4 = value;
            break;
        case 5:
            data.SP5 = value;
            break;
        }
        data.sp[index - 1] = value;
        return true;
    }

    private bool _ParseFrameData(string strVar, string strValue, BscFrameData data, bool isFlyItem = false) {
        bool result = true;
        // A frame value that fails float.Parse is only logged. result stays true, so parsing goes
        // on with Frame left unset.
        if (strVar == "frame") {
            try {
                float frame = float.Parse(strValue);
                data.frame = data.Frame = frame;
                result = true;
            } catch {
                DebugFight.Log("TEST");
            }
        } else if (strVar.Substring(0, 2) == "IP") {
            result = _ParseFrameDataIntValue(strVar, strValue, data);
            if (!result) {
                DebugFight.Log("Parse int error");
            }
        } else if (strVar.Substring(0, 2) == "FP") {
            result = _ParseFrameDataFloatValue(strVar, strValue, data);
            if (!result) {
                DebugFight.Log("Parse float error");
            }
        } else if (strVar.Substring(0, 2) == "SP") {
            result = _ParseFrameDataStringValue(strVar, strValue, data, isFlyItem);
            if (!result) {
                DebugFight.Log("Parse str error");
            }
        }
        return result;
    }

    /// <summary>
    /// Records the first '{' reached at depth zero in tagStIndex and its matching '}' in
    /// tafEdIndex, and returns whether that closing brace was found. For "a{b{c}}d" from 0 these
    /// are 1 and 6.
    /// </summary>
    private bool _FindScopeEnd(string text, int stIndex, ref int tagStIndex, ref int tafEdIndex) {
        bool opened = false;
        bool found = false;
        int depth = 0;
        for (int i = stIndex; i < text.Length; i++) {
            if (text[i] == '{') {
                if (depth == 0 && !opened) {
                    tagStIndex = i;
                }
                opened = true;
                depth++;
            } else if (text[i] == '}') {
                depth--;
                if (depth == 0 && opened) {
                    tafEdIndex = i;
                    found = true;
                    break;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// True if any character from stIndex on is not a newline, carriage return, null or tab. A
    /// space therefore counts as data.
    /// </summary>
    private bool _HaveDataToParse(string text, int stIndex) {
        bool hasData = false;
        for (int i = stIndex; i < text.Length; i++) {
            if (text[i] != '\n' && text[i] != '\n' && text[i] != '\0' && text[i] != '\r' && text[i] != '\t') {
                hasData = true;
            }
        }
        return hasData;
    }

    /// <summary>
    /// Expects an object mapping action names to objects, which map data type names to a list of
    /// frame objects or, for the Take type, a string. Returns false if the root is not an object or
    /// if a frame parameter fails to parse.
    /// </summary>
    public bool ParseJson(string json, string fileName) {
        System.Collections.Generic.Dictionary<string, object> root = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;
        if (root == null) {
            return false;
        }
        foreach (System.Collections.Generic.KeyValuePair<string, object> action in root) {
            // Across files the first definition of an action wins. Later duplicates are logged and
            // skipped.
            if (mFullDataList.ContainsKey(action.Key)) {
                DebugFight.LogError(string.Format("Duplicate bsc key: {0} FileName: {1}", action.Key, fileName));
            } else {
                BscFullData fullData = new BscFullData();
                fullData.mActionName = action.Key;
                // The entry is stored before its frames are parsed. A later parse failure
                // therefore returns false with this action partly filled, and earlier actions are
                // kept.
                mFullDataList[action.Key] = fullData;
                foreach (System.Collections.Generic.KeyValuePair<string, object> dataEntry in action.Value as System.Collections.Generic.Dictionary<string, object>) {
                    // Type names match BscDataType case-insensitively. An unknown name makes
                    // Enum.Parse throw instead of returning false.
                    BscData data = new BscData() { mDataType = (BscDataType)System.Enum.Parse(typeof(BscDataType), dataEntry.Key, true) };
                    fullData.mDataList.Add(data);
                    if (data.mDataType == BscDataType.Take && dataEntry.Value is string) {
                        // A string value becomes a single frame with SP1 and sp[0] set. TakeName
                        // reads this when it is the first data entry.
                        data.mFrameDataList.Add(new BscFrameData() { SP1 = dataEntry.Value.ToString() });
                        data.mFrameDataList[data.mFrameDataList.Count - 1].sp[0] = dataEntry.Value.ToString();
                    } else {
                        foreach (System.Collections.Generic.Dictionary<string, object> frameEntry in dataEntry.Value as System.Collections.IList) {
                            BscFrameData frameData = new BscFrameData();
                            data.mFrameDataList.Add(frameData);
                            foreach (System.Collections.Generic.KeyValuePair<string, object> param in frameEntry) {
                                // Each value is turned into text with ToString and reparsed by the
                                // typed parsers above.
                                if (!_ParseFrameData(param.Key, param.Value.ToString(), frameData, data.mDataType == BscDataType.FlyItem)) {
                                    DebugFight.LogError("Parse Frame Data Error! File name:" + fileName);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }
        return true;
    }
}
