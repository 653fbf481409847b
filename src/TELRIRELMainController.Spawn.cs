/*
 * Camera cutscenes, enemy and minion spawning, revival and a few HUD toggles for the battle scene
 * controller. _RotateCamera is a coroutine that parents the main follow camera to a temporary
 * object, orbits it in slow motion, then restores camera values through ResetCamera and
 * ResetCameraValue. Spawn helpers build an outer and an inner box around a point and ask
 * GridSystem for candidate positions, which CreateEnemy uses according to the enemy's place ID.
 * Revival goes through ReviveHero, either directly or scheduled by ReviveAHero through the lazily
 * added ResumeManager. Cached lookups (Force, FromExit, FromDoorGrid) compute on first access and
 * reuse the stored field afterwards.
 */
using FightingBehavior;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class TELRIRELMainController : Scene3D
{
    /// <summary>
    /// Coroutine that takes over the main camera, orbits it around inCenterPos in slow motion, and
    /// hands it back. inCamObj is a temporary holder that is destroyed at the end. Non-positive
    /// inDistance or inHeight means a random value is used instead. inChar defaults to the main PC.
    /// With inIsBOSS the random angles are not rerolled and the sweep loop is replaced by a wait
    /// for the boss AI.
    /// </summary>
    private IEnumerator _RotateCamera(Vector3 inCenterPos, GameObject inCamObj, float inSlowSeconds, float inSpeed = 0.15f, float inAngle = 60f, float inDistance = 0, float inHeight = 0, bool inFrontView = false, CharController inChar = null, bool inIsBOSS = false) {
        ResetCamera(false);
        DebugFight.LogTemp("(Start)_RotateCamera : " + inCamObj.name + ", inSlowSeconds = " + inSlowSeconds + ", speed = " + inSpeed);
        // Each frame this stops any resist-break action and waits until the follow camera is free,
        // so two cutscenes never fight over the camera.
        while (MainCameraCtrl.IsUsingCamera || IsResistBreakActioning) {
            StopResistBreakAction();
            DebugFight.LogTemp("(Wait)_RotateCamera : " + inCamObj.name + ", state = " + MainCameraCtrl.UsingState.ToString() + ", breakResist=" + this._isResistBreakActioning);
            yield return null;
        }

        while (!MainCameraCtrl.CanDoState(SmoothFollow.CameraState.Rotating)) {
            yield return null;
        }

        // The character's facing supplies both the camera offset direction and the tilt axis
        // below, so a null value would break those lines.
        if (inChar == null) {
            inChar = MainPC;
        }

        if (!IsPVPmode) {
            GameUI.ToggleHUD(false);
        }
        // The arrow's visibility is saved here and restored at the end, so the cutscene does not
        // change it permanently.
        bool o_leaderArrow = leaderArrow.gameObject.activeSelf;
        leaderArrow.gameObject.SetActive(false);
        if (inIsBOSS) {
            //2014 03 24 此為新的BOSS boss hud控制：BOSS及BOSS HUD根據動作顯示及變化
            inChar.CharAnimation.PauseAndHideAllOther(true);
        } else {
            PauseController.Instance.ResetGameSpeed();
        }
        // The time scale is saved only after any ResetGameSpeed call above, so the value restored
        // at the end is the normalised speed.
        float old_Timescale = Time.timeScale;
        Time.timeScale = inSpeed;
        GameUI.EnableCharacterMove = false;
        // The distance defaults to a random value in 5.5–7.9 and the height to one in 4.5–5.5;
        // only strictly positive overrides replace them.
        float fDistance = UnityEngine.Random.Range(5.5f, 7.9f);
        float fHeight = UnityEngine.Random.Range(4.5f, 5.5f);
        if (inDistance > 0) {
            fDistance = inDistance;
        }
        if (inHeight > 0) {
            fHeight = inHeight;
        }
        // For any character other than the main PC the offset starts from inCenterPos; for the
        // main PC it starts from its own position. In both cases the camera is placed fDistance
        // along the facing direction and fHeight up.
        if (inChar != MainPC) {
            inCamObj.transform.position = inCenterPos + inChar.Face.normalized * fDistance + Vector3.up * fHeight;
        } else {
            inCamObj.transform.position = inChar.Position + inChar.Face.normalized * fDistance + Vector3.up * fHeight;
        }
        // fAngle and fAngle2 are fields, so a boss cutscene reuses whatever angles the previous
        // cutscene left in them.
        if (!inIsBOSS) {
            fAngle = UnityEngine.Random.Range(-179f, 180f);
            // In PVP4 the tilt range starts at 5 instead of -35.
            fAngle2 = UnityEngine.Random.Range(GameMode(BattleType.PVP4) ? 5f : -35f, 35f);
            if (inFrontView) {
                fAngle = UnityEngine.Random.Range(-30f, TELRIRELMainController.intoGoblinRetreatTime);
            }
        }
        // First yaw around world up through the centre, then tilt around the character's facing
        // axis.
        inCamObj.transform.RotateAround(inCenterPos, Vector3.up, fAngle);
        inCamObj.transform.RotateAround(inCenterPos, inChar.Face, fAngle2);
        // If the tilt pushed the camera almost to the ground, only its y is reset to fHeight; x
        // and z are kept.
        if (inCamObj.transform.position.y < 0.1f) {
            inCamObj.transform.position = new Vector3(inCamObj.transform.position.x, fHeight, inCamObj.transform.position.z);
        }
        inCamObj.transform.LookAt(inCenterPos);
        // Follow logic is disabled and the camera is zeroed under inCamObj, so rotating the holder
        // moves the real camera.
        SmoothFollow pCamera = MainCameraCtrl;
        pCamera.enabled = false;
        pCamera.transform.parent = inCamObj.transform;
        pCamera.transform.localPosition = new Vector3(0f, 0f, 0f);
        pCamera.transform.localRotation = Quaternion.identity;
        Dungeon.CurrentRoom.ForceHideWall(inCenterPos);
        // The sweep direction is mirrored when the tilt is positive.
        if (fAngle2 > 0f) {
            inAngle *= -1f;
        }
        if (inIsBOSS) {
            // 0.8 / 0.8 is one scaled second, about 1.25 real seconds at time scale 0.8, before
            // slow motion starts.
            Time.timeScale = 0.8f;
            yield return new WaitForSeconds(0.8f / Time.timeScale);
            Time.timeScale = inSpeed;
        }

        // The `== 0f` test forces at least one step even when inSlowSeconds is zero or negative.
        // Each step turns inAngle * dt / inSlowSeconds degrees, so the whole sweep covers about
        // inAngle degrees. For example, 60° over 2 s turns 30° per real second.
        fTimePlayed = 0f;
        if (!inIsBOSS) {
            while (fTimePlayed == 0f || fTimePlayed < inSlowSeconds) {
                inCamObj.transform.RotateAround(inCenterPos, Vector3.up, inAngle * Time.unscaledDeltaTime / inSlowSeconds);
                // The wait is given in scaled seconds; at time scale inSpeed, dt * inSpeed scaled
                // seconds is about dt real seconds, so one step lasts about one real frame.
                yield return new WaitForSeconds(Time.unscaledDeltaTime * inSpeed);
                // If something else (for example another ResetCamera call) has already unparented
                // the camera, the holder has no child left and the sweep stops early.
                if (inCamObj != null && inCamObj.transform.childCount == 0) {
                    DebugFight.LogTemp("Force exit the Camera : " + inCamObj.name + " ,  inSlowSeconds = " + inSlowSeconds);
                    break;
                }

                fTimePlayed += Time.unscaledDeltaTime;
            }
        }
        if (inIsBOSS) {
            // The boss HUD title is read from the label on the character's HUD name object.
            GameUI.SetBossUI(true, inChar.HUDObject.HUDHPBarPosControl.m_pName.GetComponent<UILabel>().text);
            //特殊boss出場演出
            while (!inChar.AI.enabled) {
                // The boss keeps the other characters paused and hidden until its AI is switched
                // on.
                yield return new WaitForSeconds(Time.unscaledDeltaTime * Time.timeScale);
            }
            inChar.CharAnimation.PauseAndHideAllOther(false);
        }
        DebugFight.LogTemp("(End)_RotateCamera : " + inCamObj.name + ", inSlowSeconds = " + inSlowSeconds + ", speed = " + inSpeed);
        hideWallEffect.enabled = true;
        // ResetCamera detaches the camera before DestroyImmediate, so destroying the holder does
        // not take the main camera with it.
        ResetCamera(false);
        pCamera.SetCameraStateFinished();
        UnityEngine.Object.DestroyImmediate(inCamObj);
        Time.timeScale = old_Timescale;
        GameUI.EnableCharacterMove = true;
        fTimePlayed = 0f;
        if (!IsPVPmode) {
            GameUI.ToggleHUD(true);
        }
        leaderArrow.gameObject.SetActive(o_leaderArrow);
        yield return null;
    }

    /// <summary>
    /// Only toggles the HUD; character movement is not touched here.
    /// </summary>
    public void EnableUserControl(bool inEnabled) {
        GameUI.ToggleHUD(inEnabled);
    }

    /// <summary>
    /// Copies the follow distance, height, damping and far clip plane for the current camera mode.
    /// Only normal mode also restores field of view and local rotation. WorldBoss uses fixed values
    /// (3, 15, 5, 65), and a mode not listed here changes nothing.
    /// </summary>
    private void ResetCameraValue() {
        switch (this.CurrentCameraMode) {
            case TELRIRELMainController.CameraMode.WorldBoss:
                MainCameraCtrl.rotationDampingSpeed = 3f;
                MainCameraCtrl.distance = 15f;
                MainCameraCtrl.height = 5f;
                CameraMain.farClipPlane = 65f;
                break;
            case TELRIRELMainController.CameraMode.boss:
                MainCameraCtrl.rotationDampingSpeed = this.m_fOriginCameraRotationSpeed_boss;
                MainCameraCtrl.distance = this.m_fOriginCameraDistance_boss;
                MainCameraCtrl.height = this.m_fOriginCameraHeight_boss;
                CameraMain.farClipPlane = this.m_fOriginCameraFarClipPlane;
                break;
            case TELRIRELMainController.CameraMode.boss2:
                MainCameraCtrl.rotationDampingSpeed = CameraRotationSpeed_boss2;
                MainCameraCtrl.distance = CameraDistance_boss2;
                MainCameraCtrl.height = CameraHeight_boss2;
                CameraMain.farClipPlane = CameraFarClipPlane_boss2;
                break;
            case TELRIRELMainController.CameraMode.normal:
                MainCameraCtrl.rotationDampingSpeed = this.m_fOriginCameraRotationSpeed;
                MainCameraCtrl.distance = this.m_fOriginCameraDistance;
                MainCameraCtrl.height = this.m_fOriginCameraHeight;
                CameraMain.farClipPlane = this.m_fOriginCameraFarClipPlane;
                CameraMain.fieldOfView = this.m_fOriginCameraFieldOfView;
                MainCameraCtrl.transform.localEulerAngles = this.m_fOriginCameraEular;
                break;
        }
    }

    /// <summary>
    /// Unparents the camera, undoes the culling-mask changes and reapplies the mode values. With
    /// isDragonCase the follow script stays disabled and resetCameraSpecialCase is raised instead.
    /// </summary>
    public void ResetCamera(bool isDragonCase = false) {
        MainCameraCtrl.transform.parent = null;
        this.UndoMainCameraCullingMask();
        this.UndoUICameraCullingMask();
        this.ResetCameraValue();
        if (isDragonCase) {
            this.resetCameraSpecialCase = true;
        } else {
            MainCameraCtrl.enabled = true;
        }
    }

    /// <summary>
    /// Builds two boxes centred on the controller, each iMax or iMin wide on x and z and 10 high,
    /// and lets GridSystem pick candidates in the current zone. One candidate is returned at
    /// random, since Random.Range with ints excludes its upper bound. If there are no candidates,
    /// the controller's own position is returned. Bounds takes full sizes, so iMax 15 reaches 7.5
    /// units from the centre.
    /// </summary>
    public Vector3 CountMonsterPostion(int iMax, int iMin, IController iCtrl) {
        Bounds oMaxBall = new Bounds(iCtrl.transform.position, new Vector3((float)iMax, 10f, (float)iMax));
        Bounds oMinBall = new Bounds(iCtrl.transform.position, new Vector3((float)iMin, 10f, (float)iMin));
        List<Vector3> posList = this.GridSystem.GetCubeIncludePositionsInCurrentZone(oMaxBall, oMinBall, this.GridSystem.CurrentZoneIndex);
        if (posList.Count == 0) {
            return iCtrl.Position;
        }
        return posList[UnityEngine.Random.Range(0, posList.Count)];
    }

    /// <summary>
    /// Same as the overload above, but centred on a raw point; with no candidates the point itself
    /// is returned.
    /// </summary>
    public Vector3 CountMonsterPostion(int iMax, int iMin, Vector3 iCtrl) {
        Bounds oMaxBall = new Bounds(iCtrl, new Vector3((float)iMax, 10f, (float)iMax));
        Bounds oMinBall = new Bounds(iCtrl, new Vector3((float)iMin, 10f, (float)iMin));
        List<Vector3> posList = this.GridSystem.GetCubeIncludePositionsInCurrentZone(oMaxBall, oMinBall, this.GridSystem.CurrentZoneIndex);
        if (posList.Count == 0) {
            return iCtrl;
        }
        return posList[UnityEngine.Random.Range(0, posList.Count)];
    }

    /// <summary>
    /// Removes every point whose squared x-z distance to any group member is below sqrMagnitude, so
    /// a threshold of 4 drops points within 2 units. The reverse walk keeps the remaining indices
    /// valid after RemoveAt.
    /// </summary>
    public void IgnoreNear(List<Vector3> list, List<IController> group, float sqrMagnitude) {
        for (int i = list.Count - 1; i >= 0; i--) {
            bool isNear = false;
            for (int j = group.Count - 1; j >= 0; j--) {
                if (MathFormula.SqrMagnitude2D(list[i], group[j].Position) < sqrMagnitude) {
                    isNear = true;
                    break;
                }
            }
            if (isNear) {
                list.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// First counts candidates lying in front of point along forward (positive dot product). If
    /// none do, any entry is picked at random. Otherwise it starts at a random index below that
    /// count and steps forward to the next entry in front. It returns true on every path that
    /// completes.
    /// </summary>
    public bool TryGetKitePosition(List<Vector3> list, Vector3 point, Vector3 forward, out Vector3 sol) {
        forward.Normalize();
        int count = 0;
        for (int i = list.Count - 1; i >= 0; i--) {
            float dot = Vector3.Dot((list[i] - point).normalized, forward);
            if (dot > 0f) {
                count++;
            }
        }
        if (count == 0) {
            sol = list[UnityEngine.Random.Range(0, list.Count)];
            return true;
        }
        int random = UnityEngine.Random.Range(0, count);
        while (Vector3.Dot((list[random] - point).normalized, forward) <= 0f) {
            random++;
        }
        sol = list[random];
        return true;
    }

    /// <summary>
    /// Among candidates around chCenter, keeps the one farthest from chCenter that is at least as
    /// close to chGo as to chCenter. Candidates come from the main PC's zone. Returns Vector3.zero
    /// when chCenter is null or nothing qualifies.
    /// </summary>
    public Vector3 CountSurroundingPostion(int iMax, int iMin, CharController chCenter, CharController chGo) {
        if (chCenter == null) {
            return Vector3.zero;
        }
        Bounds oMaxBall = new Bounds(chCenter.Position, new Vector3((float)iMax, 10f, (float)iMax));
        Bounds oMinBall = new Bounds(chCenter.Position, new Vector3((float)iMin, 10f, (float)iMin));
        List<Vector3> positions = this.GridSystem.GetCubeIncludePositionsInCurrentZone(oMaxBall, oMinBall, MainPC.grid.zone);
        Vector2 centerPos = new Vector2(chCenter.Position.x, chCenter.Position.z);
        Vector2 goPos = new Vector2(chGo.Position.x, chGo.Position.z);
        Vector3 result = Vector3.zero;
        float bestDistance = 0f;
        for (int i = 0; i < positions.Count; i++) {
            Vector2 candidate = new Vector2(positions[i].x, positions[i].z);
            // The Vector2 values convert to Vector3 with z = 0, so these distances stay on the
            // ground plane.
            float distanceToGo = Vector3.Distance(candidate, goPos);
            float distanceToCenter = Vector3.Distance(candidate, centerPos);
            // bestDistance == 0 marks "no pick yet"; a candidate exactly on the centre never
            // becomes the best pick.
            if (distanceToGo <= distanceToCenter && (bestDistance == 0f || distanceToCenter > bestDistance)) {
                result = positions[i];
                bestDistance = distanceToCenter;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the outer and inner boxes around the main PC and asks for positions in the current
    /// save zone instead of the current zone.
    /// </summary>
    public List<Vector3> CalcFreePostion(int iMax, int iMin) {
        Vector3 position = MainPC.Position;
        Bounds oMaxBall = new Bounds(position, new Vector3((float)iMax, 10f, (float)iMax));
        Bounds oMinBall = new Bounds(position, new Vector3((float)iMin, 10f, (float)iMin));
        return this.GridSystem.GetCubeIncludePositionsInCurrentSaveZone(oMaxBall, oMinBall);
    }

    /// <summary>
    /// Aims at the grid one attack range plus enemyRadius ahead of the main PC. If that cell does
    /// not exist, a random grid inside a box of that size is used. If that also fails, the PC's own
    /// position is returned. Otherwise the result is the chosen grid's centre.
    /// </summary>
    private Vector3 PCCanAttackPos(float enemyRadius) {
        Grid grid = this.GridSystem.GetGrid(MainPC.Position + MainPC.Face * (MainPC.CharAttr.AtkRange + enemyRadius), MainPC.grid.zone, false);
        if (grid == null) {
            Bounds oBound = new Bounds(MainPC.Position, Vector3.one * (MainPC.CharAttr.AtkRange + enemyRadius));
            List<Grid> list = new List<Grid>();
            this.GridSystem.GetCircleIncludeGridsInCurrentZone(oBound, list, null);
            if (list.Count > 0) {
                grid = list[UnityEngine.Random.Range(0, list.Count)];
            }
            if (grid == null) {
                return MainPC.Position;
            }
        }
        return grid.Bound.center;
    }

    /// <summary>
    /// Creates a monster and, for the Monster scene type, registers it, places it, grounds it,
    /// faces it and plays its pop animation. SceneObj and VFX objects are returned without any of
    /// this. Returns null only when creation fails.
    /// </summary>
    public NPCController CreateEnemy(EnemyInfo enemy, bool main_target, float attr_rate) {
        NPCController npc = CharMaker.CreateMonster(enemy, main_target, attr_rate);
        if (npc == null) {
            return null;
        }
        switch ((SceneObjType)enemy.m_SceneObjType) {
            case SceneObjType.Monster:
                // A monster in the PC camp is typed PCMonster; any other camp gets Monster.
                if (npc.Camp == CampType.PcCamp) {
                    npc.eICtrlType = EICtrlType.PCMonster;
                } else {
                    npc.eICtrlType = EICtrlType.Monster;
                }
                this.iCtrlManager.AddController(npc);
                // ViewMode 1 registers the monster with the boss view handler. During the dragon
                // opening it also switches the camera to boss2 and takes over the scene's dragon
                // placeholder.
                if (npc.CharAttr.ViewMode == 1) {
                    this.BossViewHandler.Register(npc);
                    if (this.IsOpeningDragon) {
                        this.CurrentCameraMode = TELRIRELMainController.CameraMode.boss2;
                        this.MainCameraCtrl.height = CameraHeight_boss2;
                        this.MainCameraCtrl.distance = CameraDistance_boss2;
                        this.MainCameraCtrl.rotationDampingSpeed = CameraRotationSpeed_boss2;
                        this.MainCameraCtrl.transform.camera.farClipPlane = CameraFarClipPlane_boss2;
                        // Position, grid and rotation are taken from the placeholder before it is
                        // destroyed, and its colliders are moved to the Enemy layer.
                        npc.SetPosition(this.GridSystem.DragonTrans.position);
                        npc.grid = this.GridSystem.GetGrid(new Vector3(-6f, 0f, 0f));
                        npc.transform.localRotation = this.GridSystem.DragonTrans.localRotation;
                        UnityEngine.Object.Destroy(this.GridSystem.DragonTrans.gameObject);
                        npc.ForceEnableFace = false;
                        npc.ForceEnableMove = false;
                        npc.BOSSColliders = npc.GetComponentsInChildren<Collider>();
                        Collider[] componentsInChildren = npc.BOSSColliders;
                        for (int i = 0; i < componentsInChildren.Length; i++) {
                            Collider collider = componentsInChildren[i];
                            collider.gameObject.layer = LayerMask.NameToLayer("Enemy");
                        }
                    }
                }
                if (GameMode(new BattleType[]
                {
                    BattleType.WorldBoss
                })) {
                    npc.canUpdateHeight = false;
                }
                // ARAM places monsters at a fixed slot per camp; the dragon opening keeps the
                // placeholder position.
                if (this.IsARAMmode) {
                    if (npc.Camp == CampType.PcCamp) {
                        npc.SetPosition(TELRIRELMainController.aramArmyPos[0]);
                    } else {
                        npc.SetPosition(TELRIRELMainController.aramArmyPos[1]);
                    }
                } else if (!this.IsOpeningDragon) {
                    Vector3 spawnPos = Vector3.zero;
                    // Place ID 1 puts the monster in front of the main PC, 2 uses the exact given
                    // position, and 3 picks a cell inside a 7-wide box around it. Any other ID
                    // picks within a 15-wide box, excluding a 5-wide one, around the main PC.
                    switch (enemy.m_PlaceID) {
                        case 1:
                            spawnPos = this.PCCanAttackPos(npc.ColliderRadius * npc.CharAttr.BodySize);
                            break;
                        case 2:
                            spawnPos = enemy.position;
                            break;
                        case 3:
                            spawnPos = this.CountMonsterPostion(7, 0, enemy.position);
                            break;
                        default:
                            spawnPos = this.CountMonsterPostion(15, 5, MainPC);
                            break;
                    }
                    npc.SetPosition(spawnPos);
                }
                // Height is snapped after x-z placement and before UpdateGrid, so the grid is read
                // from the final position.
                npc.SetPosition(npc.movable.ComputeHeight(npc.Position));
                npc.UpdateGrid();
                if (!this.IsOpeningDragon) {
                    // Monsters face the main PC, except place ID 2 with a nonzero rotation, which
                    // uses that yaw in degrees.
                    switch (enemy.m_PlaceID) {
                        default:
                            npc.Face = MainPC.Position - npc.Position;
                            break;
                        case 2:
                            if (enemy.m_Rotation == 0f) {
                                npc.Face = MainPC.Position - npc.Position;
                            } else {
                                npc.Face = Quaternion.Euler(0f, (float)enemy.m_Rotation, 0f) * Vector3.forward;
                            }
                            break;
                    }
                } else {
                    // For the dragon opening the yaw is corrected by the room angle, and the main
                    // PC is attached to the boss's TGP transform to play the BOSSIN entrance.
                    Vector3 eulerAngles = npc.transform.eulerAngles;
                    eulerAngles.y -= this.Dungeon.CurrentRoom.DungeonAngle;
                    npc.transform.eulerAngles = eulerAngles;
                    this.MainPC.gameObject.SetActive(true);
                    this.MainPC.transform.parent = npc.CharAnimation.TGP;
                    this.MainPC.transform.localPosition = Vector3.zero;
                    this.MainPC.transform.localRotation = Quaternion.identity;
                    this.MainPC.CharAnimation.Play(AnimationHandler.AnimationID.BOSSIN, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                    if (this.Dungeon.CurrentRoom.thunderCtrl != null) {
                        this.Dungeon.CurrentRoom.thunderCtrl.SetPause(true);
                    }
                    this.GridSystem.SceneMotion.animation.Play("tower08_2_motion_op");
                    this.GameUI.pMovieScreen.Show(null);
                    npc.CharAnimation.PlayMonsterPoP(AnimationHandler.AnimationID.POP_01);
                }
                // The dragon opening returns here, so it skips the random pop animation below.
                if (this.IsOpeningDragon) {
                    return npc;
                }
                // With the tutorial pop fade-out set, monsters go straight to waiting instead of
                // popping.
                if (this.tutorialPopFadeOut) {
                    npc.CharAnimation.ResetToWait();
                } else {
                    AnimationHandler.AnimationID randomPop = npc.CharAnimation.GetRandomPop();
                    npc.CharAnimation.PlayMonsterPoP(randomPop);
                }
                break;
            case SceneObjType.SceneObj:
            case SceneObjType.VFX:
                break;
            default:
                return npc;
        }
        return npc;
    }

    /// <summary>
    /// A minion takes its camp and type from the summoner before registration, so the manager
    /// receives it already typed. It always plays POP_01.
    /// </summary>
    public NPCController CreateMinion(EnemyInfo enemy, bool main_target, float attr_rate, IController summoner) {
        NPCController npc = CharMaker.CreateMonster(enemy, main_target, attr_rate);
        if (npc == null) {
            return null;
        }
        this.SetMinionType(summoner, npc);
        this.iCtrlManager.AddController(npc);
        npc.CharAnimation.PlayMonsterPoP(AnimationHandler.AnimationID.POP_01);
        return npc;
    }

    /// <summary>
    /// Builds Boundary from the four edge cubes under Scene_Default/Collider. It takes the lower
    /// cube position as the origin and the difference as the size, so cube order does not matter.
    /// The initial rectangle is fully overwritten. If the collider root is missing, an error is
    /// logged and Boundary is left unchanged.
    /// </summary>
    private void _SetBoundary(GameObject scene) {
        Transform colliderRoot = scene.transform.FindChild("Scene_Default/Collider");
        if (colliderRoot != null) {
            Transform top = colliderRoot.FindChild("Cube Top");
            Transform bottom = colliderRoot.FindChild("Cube Bottom");
            Transform left = colliderRoot.FindChild("Cube Left");
            Transform right = colliderRoot.FindChild("Cube Right");
            Rect boundary = new Rect(-4f, -4f, 8f, 8f);
            if (top.position.z > bottom.position.z) {
                boundary.y = bottom.position.z;
                boundary.height = top.position.z - bottom.position.z;
            } else {
                boundary.y = top.position.z;
                boundary.height = bottom.position.z - top.position.z;
            }
            if (left.position.x > right.position.x) {
                boundary.x = right.position.x;
                boundary.width = left.position.x - right.position.x;
            } else {
                boundary.x = left.position.x;
                boundary.width = right.position.x - left.position.x;
            }
            this.Boundary = boundary;
            return;
        }
        DebugFight.LogError("Cannot find Scene Collider: " + scene.name);
    }

    public void EnableChangePC(bool isEnable) {
        this._canChangePC = isEnable;
    }

    /// <summary>
    /// Switching is allowed when the main PC is dead or switching is enabled. In both cases the
    /// target must not be using a skill and its animation must allow the change.
    /// </summary>
    private bool _CanChangePlayer(PCController pc, bool MainPCDead) {
        return (MainPCDead || this._canChangePC) && !pc.IsUsingSkill && pc.CharAnimation.CanPlayChangePC;
    }

    /// <summary>
    /// Caps simultaneous attackers at one third of the monsters plus one, so 7 monsters allow 3
    /// attackers, and a fourth is refused. With no monsters the cap is 1 and the answer is true.
    /// </summary>
    public bool CanAttack() {
        int maxAttackers = this.Monsters.Count / 3 + 1;
        int attackers = 0;
        for (int i = 0; i < this.Monsters.Count; i++) {
            CharController charController = this.Monsters[i];
            if (charController != null && charController.CharAnimation.IsPlayingAttack) {
                attackers++;
            }
        }
        return attackers < maxAttackers;
    }

    /// <summary>
    /// Adds and initialises the component on first access only, so later calls reuse the same
    /// instance.
    /// </summary>
    private ResumeManager ResumeManager {
        get {
            if (this._ResumeManager == null) {
                this._ResumeManager = base.gameObject.AddComponent<ResumeManager>();
                this._ResumeManager.Init(this, PauseController.Instance);
            }
            return this._ResumeManager;
        }
    }

    /// <summary>
    /// Revives through Influence and continues with the returned controller. It restores full HP
    /// and MP, plays the revive animation, refreshes HUD and ARAM values, and re-adds the hero to
    /// its camp group.
    /// </summary>
    public static void ReviveHero(PCController pc) {
        pc = (pc.Influence.Revive() as PCController);
        pc.SetHP(pc.CharAttr.MaxHP);
        pc.CharAttr.MP = pc.CharAttr.MaxMP;
        pc.CharAnimation.Play(AnimationHandler.AnimationID.DEAD_REVIVE, true, AnimationHandler.EWrapMode.ClampForeverOnce);
        pc.TurnOnInterAct();
        pc.SetHUDDead(false);
        pc.ResetDeadTime();
        pc.UpdateCurrentHUDStatus();
        pc.Update_ARAM_Type_MaxHp();
        pc.Update_ARAM_Type_Name(pc.AccountName);
        Scene3D.Scene3DInstance.iCtrlManager.CampGroupAddItem(pc);
        if (Scene3D.Scene3DInstance.GameMode(new BattleType[]
        {
            BattleType.Mine
        })) {
            // In Mine mode the spawn point comes from the rune index tables by camp; elsewhere it
            // is the first ARAM slot for the camp. The height is computed before the position is
            // set.
            pc.SetPosition(pc.movable.ComputeHeight((pc.Camp == CampType.EnemyCamp) ?
                TELRIRELMainController.mineEnemyPos[TELRIRELMainController.GetRuneEnemyIndex()] :
                TELRIRELMainController.minePCPos[TELRIRELMainController.GetRunePlayerPosIndex()]));
        } else {
            pc.SetPosition(pc.movable.ComputeHeight(
                (pc.Camp == CampType.EnemyCamp) ?
                TELRIRELMainController.aramEnemyPos[0] :
                TELRIRELMainController.aramPCPos[0])
            );
        }
        pc.UpdateGrid();
        pc.gameObject.SetActive(true);
        pc.ResetAI();
        pc.ResetToWait();
        // The main PC's revive restores camera follow and HUD state; any other hero just gets its
        // AI back.
        if (Scene3D.Scene3DInstance.IsMainPC(pc.gameObject)) {
            if (!Scene3D.Scene3DInstance.GameMode(new BattleType[]
            {
                BattleType.ARAMStory,
                BattleType.Mine
            })) {
                Scene3D.Scene3DInstance.GameUI.HUDQuickResume.gameObject.SetActive(false);
            }
            Scene3D.Scene3DInstance.GameUI.DeadMessageCountdown.Stop();
            if (Scene3D.Scene3DInstance.cameraMover != null) {
                Scene3D.Scene3DInstance.cameraMover.enabled = false;
            }
            Scene3D.Scene3DInstance.MainCameraCtrl.enabled = true;
            // The two HUD layers come back only when the ARAM dialog is absent or hidden. In ARAM
            // levels the black page is popped only in that case; in other levels it is always
            // popped.
            if (Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_LevelOption.ARAMDialog == null || (Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_LevelOption.ARAMDialog != null && !Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_LevelOption.ARAMDialog.gameObject.activeSelf)) {
                Scene3D.Scene3DInstance.GameUI.ToggleHUDByIndex(0, true, false);
                Scene3D.Scene3DInstance.GameUI.ToggleHUDByIndex(1, true, false);
                if (HUDARAMDialog.LevelARAM) {
                    Scene3D.Scene3DInstance.GameUI.PopBlackPage();
                }
            }
            if (!HUDARAMDialog.LevelARAM) {
                Scene3D.Scene3DInstance.GameUI.PopBlackPage();
            }
        } else {
            pc.SetAIEnable(true);
        }
        // The camera returns to the main PC only while the fight has no result yet.
        if (FightingBehavior.Manager.Instance != null && FightingBehavior.Manager.Instance.eResult == FightingBehavior.Manager.EResult.None) {
            Scene3D.Scene3DInstance.MainCameraCtrl.ChangeTarget(Scene3D.Scene3DInstance.MainPCCtrl.UnityTransform, SmoothFollow.CameraState.NormalTargeting);
        }
    }

    /// <summary>
    /// Schedules ReviveHero-style revival through ResumeManager at the current pause-controller
    /// time plus seconds, so at CtrlTime 30 and 5 seconds it is due at 35.
    /// </summary>
    public static void ReviveAHero(PCController pc, float seconds) {
        TELRIRELMainController.Instance.ResumeManager.Add(pc, PauseController.Instance.CtrlTime + seconds);
    }

    /// <summary>
    /// All team members are revived first, then their HP, MP and HUD are restored in a second pass.
    /// Only index 0 plays the revive animation and regains interaction; the rest loop their wait
    /// animation.
    /// </summary>
    public override void ReviveAll() {
        for (int i = this.iCtrlManager.PCTeam.Count - 1; i >= 0; i--) {
            (this.iCtrlManager.PCTeam[i] as PCController).Influence.Revive();
        }
        for (int i = 0; i < this.iCtrlManager.PCTeam.Count; i++) {
            PCController pcctrl = (this.iCtrlManager.PCTeam[i] as PCController);
            if (pcctrl == null) {
                continue;
            }
            pcctrl.SetHP(pcctrl.CharAttr.MaxHP);
            pcctrl.CharAttr.MP = pcctrl.CharAttr.MaxMP;
            if (i == 0) {
                pcctrl.CharAnimation.Play(AnimationHandler.AnimationID.DEAD_REVIVE, true, AnimationHandler.EWrapMode.ClampForeverOnce);
                pcctrl.TurnOnInterAct();
            } else {
                pcctrl.CharAnimation.Play(AnimationHandler.AnimationID.WAIT, true, AnimationHandler.EWrapMode.LoopLoop);
            }
            pcctrl.SetHUDDead(false);
            pcctrl.UpdateCurrentHUDStatus();
            this.iCtrlManager.CampGroupAddItem(pcctrl);
        }
        this.MainPC.enabled = true;
        this.MainPC.gameObject.SetActive(true);
        // Clears the AI target of every NPC under NPCCollecter so no NPC keeps chasing a stale
        // target.
        for (int j = 0; j < this.NPCCollecter.transform.childCount; j++) {
            Transform child = this.NPCCollecter.transform.GetChild(j);
            if (child != null) {
                NPCAI npcAI = null;
                npcAI = child.GetComponent<NPCAI>();
                if (npcAI != null) {
                    npcAI.Target = null;
                }
            }
        }
    }

    /// <summary>
    /// Invoke calls the method by its string name, so renaming ResetCanCountWorld2ScreenLocal would
    /// silently stop this half-second delayed call.
    /// </summary>
    public void InvokeResetCanCountWorld2ScreenLocal() {
        base.Invoke("ResetCanCountWorld2ScreenLocal", 0.5f);
    }

    private void ResetCanCountWorld2ScreenLocal() {
        GameUI.CanCountWorld2ScreenLocal = true;
        GameUI.m_base.HUD_Treasure.NeedToSortOnce = true;
        GameUI.m_base.HUD_Treasure.SetUpdateThisFrame();
    }

    public void SetWallDetection() {
        hideWallEffect.source = MainPC.transform;
    }

    /// <summary>
    /// Battle modes in the list always hide the arrow. Elsewhere it shows only if every
    /// enableLeaderArrow flag is true; an empty array counts as all true.
    /// </summary>
    public void RefreshLeaderArrowEnable() {
        if (GameMode(BattleType.PVP, BattleType.PVP2, BattleType.PVP3, BattleType.PVP4, BattleType.ARAM, BattleType.ARAMStory, BattleType.Mine)) {
            if (this.leaderArrow != null) {
                this.leaderArrow.gameObject.SetActive(false);
            }
        } else {
            bool isActive = true;
            for (int i = 0; i < this.enableLeaderArrow.Length; i++) {
                if (!this.enableLeaderArrow[i]) {
                    isActive = false;
                    break;
                }
            }
            if (this.leaderArrow != null) {
                this.leaderArrow.gameObject.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// The enum value is used directly as the index into enableLeaderArrow.
    /// </summary>
    public void EnableLeaderArrow(TELRIRELMainController.EleaderArrowEenableType eleaderArrowEenableType, bool value) {
        this.enableLeaderArrow[(int)eleaderArrowEenableType] = value;
        this.RefreshLeaderArrowEnable();
    }

    private void ResetEnableLeaderArrow() {
        for (int i = 0; i < this.enableLeaderArrow.Length; i++) {
            this.enableLeaderArrow[i] = true;
        }
    }

    private void _RemoveAllMinions(List<IController> minions) {
        for (int i = minions.Count - 1; i >= 0; i--) {
            (minions[i] as NPCController).FadeSelf();
        }
    }

    /// <summary>
    /// Fades every minion in all five minion lists of the controller manager.
    /// </summary>
    public void RemoveAllMinions() {
        this._RemoveAllMinions(iCtrlManager.PcMinion);
        this._RemoveAllMinions(iCtrlManager.FriendMinion);
        this._RemoveAllMinions(iCtrlManager.EnemyMinion);
        this._RemoveAllMinions(iCtrlManager.MonsterMinion);
        this._RemoveAllMinions(iCtrlManager.PCMonsterMinion);
    }

    /// <summary>
    /// The camp is always copied. Summoner types not listed leave the minion's type unchanged.
    /// </summary>
    private void SetMinionType(IController summoner, IController minion) {
        minion.Camp = summoner.Camp;
        switch (summoner.eICtrlType) {
            case EICtrlType.Player:
                minion.eICtrlType = EICtrlType.PCMinion;
                break;
            case EICtrlType.Friend:
                minion.eICtrlType = EICtrlType.FriendMinion;
                break;
            case EICtrlType.Enemy:
                minion.eICtrlType = EICtrlType.EnemyMinion;
                break;
            case EICtrlType.Monster:
                minion.eICtrlType = EICtrlType.MonsterMinion;
                break;
            case EICtrlType.PCMonster:
                minion.eICtrlType = EICtrlType.PCMonsterMinion;
                break;
        }
    }

    /// <summary>
    /// A negative _Force means "not computed yet". Expedition levels take the force from
    /// BattleInfo, and other levels read the level table's Force column, defaulting to 0. The value
    /// is cached afterwards.
    /// </summary>
    public float Force {
        get {
            if (this._Force < 0f) {
                this._Force = BattleInfo.getLevelBattleType(this.LevelID) == BattleType.Expedition ? Singleton<BattleInfo>.Instance.exForce : CommonData.Instance.mLevelTable.GetValue<float>(this.LevelID, "Force", 0f);
            }
            return this._Force;
        }
    }

    /// <summary>
    /// Finds the exit whose transform name equals entryExitID and also records its GameObject in
    /// fromDoor. With no break, the last match wins; with no match the field stays null and the
    /// scan repeats on each access.
    /// </summary>
    private DungeonRoomExit FromExit {
        get {
            if (fromExit == null) {
                DungeonRoomExit[] exits = Dungeon.CurrentRoom.Exits;
                IEnumerator enumerator = exits.GetEnumerator();
                while (enumerator.MoveNext()) {
                    DungeonRoomExit dungeonRoomExit = (DungeonRoomExit)enumerator.Current;
                    if (dungeonRoomExit.transform.name == this.entryExitID) {
                        fromExit = dungeonRoomExit;
                        fromDoor = fromExit.gameObject;
                    }
                }
            }
            return fromExit;
        }
    }

    public Grid FromDoorGrid {
        get {
            // The scan is skipped once fromDoorGrid is set.
            if (this.fromDoorGrid == null) {
                // The grid is looked up at the matching exit's position, and fromDoor is updated
                // as well; as above, the last matching exit wins.
                DungeonRoomExit[] exits = Dungeon.CurrentRoom.Exits;
                IEnumerator enumerator = exits.GetEnumerator();
                while (enumerator.MoveNext()) {
                    DungeonRoomExit dungeonRoomExit = (DungeonRoomExit)enumerator.Current;
                    if (dungeonRoomExit.transform.name == this.entryExitID) {
                        fromDoor = dungeonRoomExit.gameObject;
                        this.fromDoorGrid = GridSystem.GetGrid(dungeonRoomExit.transform.position);
                    }
                }
            }
            return this.fromDoorGrid;
        }
    }
}
