// The scenes that the code loads by name. Unity builds them from scene files, which are not here; each is
// built from what the code looks up in it: the UI root and its camera, the main camera, and the scene's
// main object.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("LoginScene", () => { Prefabs.Build(BuildCameras(), "LoginPanel", typeof(LoginPanel)); });
        Engine.RegisterScene("LobbyScene3D", () =>
        {
            BuildCameras();
            GameObject lobby = Prefabs.Build(null, "LobbyMain", typeof(LobbyMain));
            lobby.tag = "main_control";
            // The loading page's hint label, which LobbyMain finds by name.
            Prefabs.Build(lobby.GetComponent<LobbyMain>().LobbyUILoadingObject, "Tip", typeof(UILabel));
        });
        Engine.RegisterScene("FightingScene", () =>
        {
            BuildCameras();
            Prefabs.Build(null, "TELRIRELMainController", typeof(TELRIRELMainController), typeof(TELRIRELFightingState), typeof(TELRIRELTutorialState)).tag = "main_control";
        });
        Engine.RegisterScene("BattleReward", () => { Prefabs.Build(BuildCameras(), "BattleRewardPanel", typeof(BattleRewardPanel)); });
        Engine.RegisterScene("NetworkingScene", () =>
        {
            BuildCameras();
            Prefabs.Build(null, "NetworkClientMain", typeof(NetworkClientMain)).tag = "main_control";
        });
    }

    // The UI root (tagged NGUIRoot) with its camera (tagged CUICamera), and the main camera (tagged
    // MainCamera). Returns the UI camera, under which the scene's UI goes.
    private static GameObject BuildCameras()
    {
        GameObject root = new GameObject("UI Root");
        root.tag = "NGUIRoot";
        root.AddComponent<UIRoot>();
        GameObject ui = new GameObject("Camera");
        ui.tag = "CUICamera";
        ui.transform.parent = root.transform;
        ui.AddComponent<Camera>().orthographic = true;
        ui.AddComponent<UICamera>();
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        return ui;
    }
}
