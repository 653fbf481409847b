// The scenes that the code loads by name. Unity builds them from scene files, which are not here; each is
// built from what the code looks up in it: the UI root and its camera, the main camera, and the scene's
// main object.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("LoginScene", () =>
        {
            LoginPanel login = Prefabs.Build(BuildCameras(), "LoginPanel", typeof(LoginPanel)).GetComponent<LoginPanel>();
            // The customer service and language buttons' captions.
            Prefabs.Build(login.QABtn.gameObject, "Label", typeof(UILabel));
            Prefabs.Build(login.languageBtn.gameObject, "Label", typeof(UILabel));
            // The sign-in choices stand in GoogleLogin, hidden until a first start shows it; each caption on its button.
            login.btn_googlelogin.transform.parent = login.btn_fastlogin.transform.parent = login.GoogleLogin.transform;
            login.sp_googlelogin.transform.parent = login.lb_googlelogin.transform.parent = login.btn_googlelogin.transform;
            login.lb_fastlogin.transform.parent = login.btn_fastlogin.transform;
            login.GoogleLogin.SetActive(false);
        });
        Engine.RegisterScene("LobbyScene3D", () =>
        {
            GameObject uiCamera = BuildCameras();
            // The top frame (gold, gems, stamina) over the windows that show it.
            Prefabs.Build(uiCamera, "UITopFrame", typeof(UITopFrame));
            GameObject lobby = Prefabs.Build(null, "LobbyMain", typeof(LobbyMain));
            lobby.tag = "main_control";
            // The loading page's hint label, which LobbyMain finds by name.
            Prefabs.Build(lobby.GetComponent<LobbyMain>().LobbyUILoadingObject, "Tip", typeof(UILabel));
            // The lobby's 2D layer with its own inspector-set fields.
            LobbyMain main = lobby.GetComponent<LobbyMain>();
            UnityEngine.Object.DestroyImmediate(main.UIlobby.gameObject);
            main.UIlobby = Prefabs.Build(lobby, "UIlobby", typeof(UILobby)).GetComponent<UILobby>();
            // Its lobbyMain is bound at run time (InitLobbyMain), not a second LobbyMain.
            UnityEngine.Object.DestroyImmediate(main.UIlobby.lobbyMain.gameObject);
            main.UIlobby.lobbyMain = null;
            // The town's service characters, one of each lobby type, stand in a ring under MotionCharacterCollecter.
            for (LobbyCharacterType type = LobbyCharacterType.Battle; type < LobbyCharacterType.COUNT; type++)
            {
                GameObject npcObject = new GameObject(type.ToString());
                npcObject.transform.parent = main.MotionCharacterCollecter.transform;
                LobbyCharacter npc = npcObject.AddComponent<LobbyCharacter>();
                npc.lobbyType = type;
                npc.DoNotMove = true;
                float angle = (int)type * Mathf.PI * 2f / (int)LobbyCharacterType.COUNT;
                npc.transform.position = new Vector3(Mathf.Sin(angle) * 15f, 0f, Mathf.Cos(angle) * 15f);
            }
            // The menu: under MenuPanel one button per window type, named as the type, whose onClick opens it
            // (the inspector's wiring of the lobby prefab).
            foreach (UIWindowType type in System.Enum.GetValues(typeof(UIWindowType)))
            {
                if (type != UIWindowType.None)
                {
                    UIWindowType opens = type;
                    GameObject button = Prefabs.Build(main.UIlobby.MenuPanel.gameObject, type.ToString(), typeof(UIButton));
                    button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => Singleton<CUIManager>.Instance.ShowWindowByType(opens)));
                    if (type == UIWindowType.Hero)
                    {
                        // The tutorial's target in the lobby: its step (Lobby, "", Hero) points at the heroes button.
                        NewGuideButton guide = button.AddComponent<NewGuideButton>();
                        guide.m_sType = "Lobby";
                        guide.m_sValue = type.ToString();
                    }
                }
            }
            // The back button sits on its panel, which shows while a window is open.
            main.UIlobby.BackButton.transform.parent = main.UIlobby.BackButtonPanel.transform;
            // The peer play's test panel, which LobbyMain.createNetworking turns on (no code of src calls it).
            Prefabs.Build(main.UIlobby.MenuPanel.gameObject, "createNetworking", typeof(UIButton)).GetComponent<UIButton>().onClick
                .Add(new EventDelegate(main.createNetworking));
            // Windows that no code of src opens, with a button named as the class on the menu.
            foreach (System.Type window in new[] { typeof(UIFreeStamina), typeof(UIVIPPost), typeof(UIHelper), typeof(UIIAP), typeof(UIChargePlus) })
            {
                string path = ((CUIWindow)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(window)).GetPath();
                Prefabs.Build(main.UIlobby.MenuPanel.gameObject, window.Name, typeof(UIButton)).GetComponent<UIButton>().onClick
                    .Add(new EventDelegate(() => Singleton<CUIManager>.Instance.ShowWindow(path)));
            }
            // The battle launcher, the level choice and the growing stamps, which no code of src opens either.
            foreach (System.Type window in new[] { typeof(UIIGee), typeof(UISelectLevel), typeof(UIGrowingStamp) })
            {
                string path = ((CUIWindow)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(window)).GetPath();
                Prefabs.Build(main.UIlobby.MenuPanel.gameObject, window.Name, typeof(UIButton)).GetComponent<UIButton>().onClick
                    .Add(new EventDelegate(() => Singleton<CUIManager>.Instance.ShowWindow(path)));
            }
            // The name label prefab, an asset (not in the scene), carries LobbyHUDName with its labels.
            UnityEngine.Object.DestroyImmediate(main.UIlobby.LobbyHUDNamePrefab);
            main.UIlobby.LobbyHUDNamePrefab = Resources.Load("UILocal/Prefabs/LobbyHUDName") as GameObject;
            // The 3D camera follows the main character (Scene3D.MainCameraCtrl, set in the scene).
            main.MainCameraCtrl = main.Camera3D.gameObject.AddComponent<SmoothFollow>();
            // The joystick prefab carries its adapter, which Scene3D.CreateJoystick asks of it.
            typeof(LobbyMain).GetField("JoystickPrefabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(lobby.GetComponent<LobbyMain>(), Prefabs.Build(lobby, "JoystickPrefab", typeof(EasyJoystickAdapter)));
        });
        System.Action fightingScene = () =>
        {
            BuildCameras();
            GameObject main = Prefabs.Build(null, "TELRIRELMainController", typeof(TELRIRELMainController), typeof(TELRIRELFightingState), typeof(NPCPool), typeof(TreasureObjectPool), typeof(NewObjectPool<DamageBoard>), typeof(NewObjectPool<ScoreBoard>));
            main.tag = "main_control";
            // The camera follows the main PC (Scene3D.MainCameraCtrl, set in the scene).
            TELRIRELMainController ctrl = main.GetComponent<TELRIRELMainController>();
            // The HUD's camera is the UI camera.
            System.Reflection.FieldInfo camera2D = typeof(TELRIRELMainController).GetField("camera2D", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Unset((Camera)camera2D.GetValue(ctrl));
            camera2D.SetValue(ctrl, GameObject.FindGameObjectWithTag("CUICamera").GetComponent<Camera>());
            Unset(ctrl.MainCameraCtrl);
            ctrl.MainCameraCtrl = ctrl.CameraMain.gameObject.AddComponent<SmoothFollow>();
            // The scene's most monsters on the field at once.
            ctrl.edMaxEnemyLimit = 10;
            // The ARAM lane's bases (each camp's heroes and lane armies start there) and the mine
            // battle's places either side of the rune.
            TELRIRELMainController.aramPCPos = new[] { new Vector3(-3f, 0f, -12f), new Vector3(3f, 0f, -12f) };
            TELRIRELMainController.aramEnemyPos = new[] { new Vector3(-3f, 0f, 12f), new Vector3(3f, 0f, 12f) };
            // The lane armies start beside their tower, not in the cells it blocks behind it.
            TELRIRELMainController.aramArmyPos = new[] { new Vector3(2f, 0f, -11f), new Vector3(-2f, 0f, 11f) };
            TELRIRELMainController.minePCPos = new[] { new Vector3(-0.5f, 0f, -1.5f), new Vector3(0.5f, 0f, -1.5f) };
            TELRIRELMainController.mineEnemyPos = new[] { new Vector3(-0.5f, 0f, 1.5f), new Vector3(0.5f, 0f, 1.5f) };
            // The PVP teams' places, facing each other across the arena (the relay's and the sequence's
            // first places stand nearer), and the place of a fourth or later hero.
            ctrl.pvpPCPos = new[] { new Vector3(-4f, 0f, -4f), new Vector3(-6f, 0f, -2f), new Vector3(-2f, 0f, -6f) };
            ctrl.pvpEnemyPos = new[] { new Vector3(4f, 0f, 4f), new Vector3(6f, 0f, 2f), new Vector3(2f, 0f, 6f) };
            ctrl.pvp3PCPos = ctrl.pvp4PCPos = new[] { new Vector3(-3f, 0f, -3f) };
            ctrl.pvp3EnemyPos = ctrl.pvp4EnemyPos = new[] { new Vector3(3f, 0f, 3f) };
            ctrl.pvpPCOtherPos = new Vector3(-6f, 0f, -6f);
            ctrl.pvpEnemyOtherPos = new Vector3(6f, 0f, 6f);
            // The characters, the chest and the tutorial are made at run time, not set in the scene.
            Unset(ctrl.Friend);
            Unset(ctrl.SelectedChest);
            Unset(ctrl.TutorialState);
            Unset(ctrl.SaveController);
            ctrl.Friend = null;
            ctrl.SelectedChest = null;
            ctrl.TutorialState = null;
        };
        Engine.RegisterScene("FightingScene", fightingScene);
        Engine.RegisterScene("BattleReward", () => { Prefabs.Build(BuildCameras(), "BattleRewardPanel", typeof(BattleRewardPanel)); });
        Engine.RegisterScene("NetworkingScene", () =>
        {
            BuildCameras();
            Prefabs.Build(null, "NetworkClientMain", typeof(NetworkClientMain)).tag = "main_control";
        });
        // The makers' test scenes, each holding its tool: the web service test panel, and the log overlay
        // set to show its console (it stays across loads, as its Awake keeps it).
        Engine.RegisterScene("WebServiceTest", () => { BuildCameras(); new GameObject("WebServiceTest").AddComponent<WebServiceTest>(); });
        Engine.RegisterScene("DebugMain", () =>
        {
            BuildCameras();
            new GameObject("DebugMain").AddComponent<DebugMain>().visible = DebugMain.Visible.Console;
        });
        // The effect replay tool: a character with a one-second pose, and the effect (a particle system)
        // it binds to the character a quarter second into each replay.
        Engine.RegisterScene("SFXTest", () =>
        {
            BuildCameras();
            GameObject character = new GameObject("Character");
            AnimationClip pose = new AnimationClip();
            pose.SetCurve(string.Empty, typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            character.AddComponent<Animation>().AddClip(pose, "Attack");
            GameObject sfx = new GameObject("SFX");
            new GameObject("Particles").AddComponent<ParticleSystem>().transform.parent = sfx.transform;
            SFXTest test = new GameObject("SFXTest").AddComponent<SFXTest>();
            test.Character = character;
            test.SFX = sfx;
            test.Pose = "Attack";
            test.WaitTime = 0.25f;
        });
        // The model test scene: the fight's scene of the stage entered, and once the fight is loaded the
        // model test character on the team leader's model beside the main PC, set up by CharMaker as a
        // character is, with the fight HUD's joystick to move it.
        Engine.RegisterScene("ArtTestController", () =>
        {
            fightingScene();
            TELRIRELMainController ctrl = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>();
            // The joystick's zone and thumb sizes, in the UI's pixels, as the scene's inspector sets them.
            EasyJoystick joystick = (EasyJoystick)typeof(TELRIRELMainController).GetField("easyJoystick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ctrl);
            joystick.ZoneRadius = 100f;
            joystick.TouchSize = 60f;
            ctrl.StartCoroutine(AddArtTestCharacter(ctrl));
        });
    }

    // The model test scene's object: once the fight is loaded, the team leader's model one step right of
    // the main PC, which CharMaker sets up as a character with ArtTestController.
    private static System.Collections.IEnumerator AddArtTestCharacter(TELRIRELMainController ctrl)
    {
        while (!ctrl.isLoadingCompleted)
        {
            yield return null;
        }
        Hero hero = Singleton<BattleInfo>.Instance.team[0];
        GameObject go = Object.Instantiate(Resources.Load("Model/" + hero.m_HeroData.m_sModelName)) as GameObject;
        go.name = "ArtTestController";
        CharMaker.SetUpCharacter<ArtTestController>(go, hero, EICtrlType.None, CampType.PcCamp).SetPosition(ctrl.MainPC.Position + Vector3.right);
    }

    // Removes a blank object that the prefab builder gave a field the scene leaves unset.
    private static void Unset(Component component)
    {
        if (component != null)
        {
            UnityEngine.Object.DestroyImmediate(component.gameObject);
        }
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
