/// <summary>
/// Loads bsc data from a GameObject carrying a TextAssetCollector, handing each non-null text
/// asset's text and name to BscData.ParseJson.
/// </summary>
public class BscTable : GUtTable {
    public BscDataParser BscData = new BscDataParser();

    public BscTable(string fn) : base(fn) {
    }

    public bool ParseObject(object obj) {
        UnityEngine.GameObject gameObject = obj as UnityEngine.GameObject;
        if (gameObject != null) {
            TextAssetCollector collector = gameObject.GetComponent<TextAssetCollector>();
            if (collector != null) {
                foreach (UnityEngine.TextAsset textAsset in collector.textCollects) {
                    if (textAsset != null) {
                        BscData.ParseJson(textAsset.text, textAsset.name);
                    }
                }
            }
            // True for any GameObject, even with no collector or with failed parses, since
            // ParseJson's result is not checked.
            return true;
        }
        return false;
    }
}
