/*
 * Keeps a character, NPC, destructible object or camera in step across peers using Unity's legacy
 * NetworkView. The owning peer calls a static factory, which network-instantiates a sync object,
 * binds the local target through Initialize and sends a buffered RPC. Other peers answer that RPC
 * by building a matching model and calling Initialize on their own copy. On each network tick
 * OnSerializeNetworkView writes or reads position, facing, speed, animation and HP, or the camera
 * transform and lens. Readers store targets in the sync fields, and Update moves the remote object
 * toward them every frame. Initialize must run before Update does anything, and the static
 * pvpNetworkViewList holds every live instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NetworkRemoteCharacter : MonoBehaviour {

    /// <summary>
    /// back reference
    /// </summary>
    public static readonly List<GameObject> pvpNetworkViewList = new List<GameObject>();
    /// <summary>
    /// Scratch buffer that SetLighting refills through GetComponentsInChildren, so no new list is
    /// allocated per call; one list serves all instances.
    /// </summary>
    private static List<Renderer> tempRenderers = new List<Renderer>(16);

    /// <summary>
    /// Realtime of the previous received state packet, used to measure syncDelay.
    /// </summary>
    private float lastSyncTime;
    /// <summary>
    /// Seconds between the last two received state packets.
    /// </summary>
    private float syncDelay = 0.0f;
    /// <summary>
    /// Vector from where the object stood when a packet arrived to the received position; Update
    /// steps along its full length scaled by speed and deltaTime.
    /// </summary>
    private Vector3 syncMoveForward = Vector3.forward;
    private Vector3 syncStartForward = Vector3.forward;
    /// <summary>
    /// Last received non-zero facing; a zero facing from the network keeps the previous value.
    /// </summary>
    private Vector3 syncEndForward = Vector3.forward;
    /// <summary>
    /// Set by either Initialize overload; Update returns at once until then.
    /// </summary>
    private bool initialized = false;
    private bool lastActiveSelf = false;
    /// <summary>
    /// Camera position at the last write, compared with the next write to decide whether to send a
    /// snap position.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    private Vector3 syncStartPosition;
    private Vector3 syncEndPosition;
    private float syncMoveSpeed;

    [SerializeField]
    private GameObject character;
    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private AnimationHandlerBase _charAnimation;
    /// <summary>
    /// Looks up lazily on this object's children: battle or network-client scenes use
    /// CharAnimation, the lobby uses LobbyCharacterAnimation. It adds nothing, so it may stay null.
    /// </summary>
    public AnimationHandlerBase charAnimation
    {
        get
        {
            if (_charAnimation == null)
            {
                if (TELRIRELMainController.Instance != null || NetworkClientMain.Instance != null)
                {
                    _charAnimation = gameObject.GetComponentInChildren<CharAnimation>();
                }
                else if( LobbyMain.Instance != null )
                {
                    _charAnimation = gameObject.GetComponentInChildren<LobbyCharacterAnimation>();
                }
                // _charAnimation 也可能拿不到, 所以不能用 TryGetComponentInChildren
            }
            return _charAnimation;
        }
    }
    [SerializeField]
    private Transform APControl;
    [SerializeField]
    private IController ictrl;
    /// <summary>
    /// pc, dobj and trap are typed views of ictrl set in Initialize; pc and dobj pick which Update
    /// path moves the object.
    /// </summary>
    private PCController pc;
    private DObjectController dobj;
    private TrapController trap;
    private Scene3D m_Ctrl;
    private Renderable renderable;
    private Renderable wingRenderable;
    /// <summary>
    /// Filled by PCController.MakeWingData together with wingRenderable when a wing is built on a
    /// client.
    /// </summary>
    private bool[] wingCastShadows=null;
    [SerializeField]
    private HitFlash hitFlash;
    [SerializeField]
    private CollisionShape Shape;
    [SerializeField]
    private int _Hp = 0;

    public bool HasCollisionShape
    {
        get { return Shape != null; }
    }

    /// <summary>
    /// Picks the key under which SendNetworkingMessage wraps a payload; None or any unhandled value
    /// sends nothing.
    /// </summary>
    public enum MessageType
    {
        None,
        InterActInfo,

        Count
    }
    /// <summary>
    /// JSON keys shared by the sending switch and DecodeMessage, so both sides must use the same
    /// string.
    /// </summary>
    public struct NetworkMessageKeys
    {
        public static readonly string InterActInfo = "IAInfo";
    }

    public CampType Camp;
    /// <summary>
    /// The getter reads the controller's HP only where this peer owns the attributes. The setter
    /// works out the change, shows it, writes back to the controller only on a synced non-owner,
    /// and calls OnDead when HP reaches exactly 0.
    /// </summary>
    public int HP
    {
        get 
        {
            if (ictrl != null && ictrl.CharAttr != null && OwnCharacterAttribute)
            {
                _Hp = ictrl.CharAttr.HP;
            }
            return _Hp; 
        }
        set
        {
            if (_Hp != value)
            {
                // Positive offsets are damage and negative ones are heals: 100 to 70 gives 30,
                // shown as damage, and 70 to 90 gives -20, shown as a heal.
                int offset = _Hp-value;
                ShowInfoBoard(offset);
                _Hp = value;
                // The owner is the source of HP, so only receivers that have already had
                // RPC_SyncCharAttribute push the value into their controller.
                if (ictrl != null && ictrl.CharAttr != null && AttributSynced && !OwnCharacterAttribute)
                {
                    ictrl.CharAttr.SetHP(_Hp);
                }
                if (_Hp == 0)
                    OnDead();
            }
        }
    }

    /// <summary>
    /// True once either side of the attribute sync has run.
    /// </summary>
    private bool AttributSynced = false;
    /// <summary>
    /// True on the peer that sent the attributes, false on peers that received them.
    /// </summary>
    public bool OwnCharacterAttribute = false;
    [SerializeField] 
    public int MaxHP;

    /// <summary>
    /// HUD bar bound in RPC_SyncCharAttribute.
    /// </summary>
    public HUDPoolObject HUDObj;
    /// <summary>
    /// Camera.main when the remote camera was created; OnDestroy gives it the synced camera's field
    /// of view.
    /// </summary>
    public Camera OrigCamera;
    /// <summary>
    /// Static dictionary reused and cleared by every SendNetworkingMessage call to build the JSON
    /// envelope.
    /// </summary>
    private static Dictionary<string, object> tmp;

    /// <summary>
    /// Making this component the observed one makes Unity call OnSerializeNetworkView. Unreliable
    /// sync may drop packets, so each packet carries full state. DontDestroyOnLoad keeps the sync
    /// object across scene loads.
    /// </summary>
    void Awake()
    {
        networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
        networkView.observed = this;
        DontDestroyOnLoad(gameObject);

        pvpNetworkViewList.Add(gameObject);
    }

    /// <summary>
    /// Uses the same scene choice as the charAnimation getter, but searches the given model and
    /// adds a component when none is found. With no scene controller present it stays null.
    /// </summary>
    void getCharAnimation( GameObject Character )
    {
        if (_charAnimation == null)
        {
            if (TELRIRELMainController.Instance != null || NetworkClientMain.Instance != null)
            {
                _charAnimation = Character.GetComponentInChildren<CharAnimation>();
            }
            else if( LobbyMain.Instance != null )
            {
                _charAnimation = Character.GetComponentInChildren<LobbyCharacterAnimation>();
            }

            if (_charAnimation == null)
            {
                // 建立可以掌控 animation 的 component
                if (TELRIRELMainController.Instance != null || NetworkClientMain.Instance != null)
                {
                    _charAnimation = Character.AddComponent<CharAnimation>();
                }
                else if( LobbyMain.Instance != null )
                {
                    _charAnimation = Character.AddComponent<LobbyCharacterAnimation>();
                }
            }
        }
    }

    /// <summary>
    /// Character的碰撞改由網路的遠程玩家的角色來處理。
    /// 來避免網路玩家的角色和遠程玩家的角色沒同步好而導致卡位的問題。
    /// </summary>
    /// <param name="shape"></param>
    public void SetCollisionShape(CollisionShape shape)
    {
        Shape = shape;
    }

    /// <summary>
    /// Binds a model to this sync object. poseID -1 skips animation setup, as DObjects do. A
    /// CharController gives the renderable and the pc or trap views, any other controller becomes
    /// dobj, and no controller builds a Renderable and HitFlash from this object. The shape is
    /// replaced only when one is passed.
    /// </summary>
    public void Initialize( GameObject Character , int poseID , bool isBuilding = false, CollisionShape shape = null )
    {
        character = Character;

        // Set character animation.
        if( poseID != -1 )
        {
            getCharAnimation( character );

            charAnimation._Init(poseID);

            // The building setup applies only when the animation turned out to be a CharAnimation.
            if (isBuilding)
            {
                CharAnimation ca = charAnimation as CharAnimation;
                if (ca != null)
                {
                    TrapController.SetBuilding(ca, this);
                }
            }
        }

        if (_charAnimation != null)
        {
            _charAnimation.networking = this;
        }

        // Null when the child is missing, which makes serialization fall back to the model root.
        APControl = character.transform.FindChild( "Reference/APControl" );
        ictrl = character.GetComponent<IController>();
        if (ictrl != null)
        {
            ictrl.networking = this;

            if (ictrl is CharController)
            {
                // The casts with as leave pc or trap null when the controller is some other
                // CharController subclass.
                pc = ictrl as PCController;
                trap = ictrl as TrapController;
                CharController cc = ictrl as CharController;
                renderable = cc.renderable;
            }
            else
            {
                dobj = ictrl as DObjectController;
                renderable = null;
            }
        }
        else
        {
            // Plain remote models have no controller, so damage flashing is set up here on this
            // object's own renderers.
            renderable = new Renderable();
            // Main Player 會在local 另外建出 model
            renderable.FindRenderers(gameObject, false, true, false);
            renderable.SetLiftTimeMaterials();
            if (hitFlash == null)
            {
                hitFlash = gameObject.AddComponent<HitFlash>();
                hitFlash.Init(renderable, null, null);
            }
        }
        initialized = true;

        // Puts this sync object under the server's or client's character collector, with the
        // server checked first.
        Transform trans = null;
        if (NetworkServerMain.Instance != null)
            trans = NetworkServerMain.Instance.NetworkCharacterCollector.transform;
        else if (NetworkClientMain.Instance != null)
            trans = NetworkClientMain.Instance.NetworkCharacterCollector.transform;
        if (trans != null)
            transform.parent = trans;

        if (shape != null)
        {
            Shape = shape;
        }
    }

    /// <summary>
    /// Camera mode: character stays null, so serialization and Update use m_Camera.
    /// </summary>
    public void Initialize(Camera cam)
    {
        m_Camera = cam;
        initialized = true;
    }

    /// <summary>
    /// Dropping both references stops OnDestroy from destroying them. On the owning peer, the next
    /// Update then sees both null and network-destroys this object.
    /// </summary>
    public void Release()
	{
		character = null;
		m_Camera = null;
	}
    public void AddScene3D(Scene3D mainCtrl)
    {
        m_Ctrl = mainCtrl;
    }


    /// <summary>
    /// Removing the buffered RPCs for this view stops peers that join later from recreating it.
    /// Destroy(m_Camera) removes the Camera component.
    /// </summary>
    void OnDestroy()
    {
        pvpNetworkViewList.Remove(gameObject);

        Network.RemoveRPCs(networkView.viewID);

        if (character != null)
        {
            GameObject.Destroy(character);
        }

        if (m_Camera != null)
        {
            if (OrigCamera != null)
            {
                OrigCamera.fieldOfView = m_Camera.fieldOfView;
            }
            GameObject.Destroy(m_Camera);
        }
    }

    #region Dead
    /// <summary>
    /// Runs only for controller-less remote models; objects with a controller return at once. A
    /// colliding shape is marked NoCollision and rescanned so the grid drops it, then destroyed.
    /// </summary>
    void OnDead()
    {
        if (ictrl != null)
        {
            // Do nothing...
            return;
        }

        if (Scene3D.Scene3DInstance != null && Shape != null && CollisionShape.HaveCollision(Shape.gameObjectType))
        {
            Shape.gameObjectType = GameObjectType.NoCollision;
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
            GameObject.Destroy(Shape);
        }
    }
    #endregion // Dead

    #region Sync
    /// <summary>
    /// One method serves both directions: Serialize with ref sends local values when writing and
    /// overwrites them when reading, so the call order defines the wire format.
    /// </summary>
    void SyncCamera(BitStream stream, NetworkMessageInfo info)
    {
        if (!m_Camera)
            return;

        if (stream.isWriting && lastActiveSelf != m_Camera.gameObject.activeSelf)
            lastActiveSelf = m_Camera.gameObject.activeSelf;

        if (!m_Camera.gameObject.activeSelf || !m_Camera.enabled)
            return;

        Vector3 networkPosition = m_Camera.transform.position;
        Vector3 handlePosition = Vector3.zero;
        // A squared distance of 9 means 3 units. For example, moving from (0,0,0) to (4,0,0) gives
        // 16, so the position is also sent as handlePosition and receivers snap to it.
        if ((lastPosition - networkPosition).sqrMagnitude > 9.0f)
        {
            handlePosition = networkPosition;
        }
        Vector3 networkForward = m_Camera.transform.forward;
        float networkFov = (float)m_Camera.fieldOfView; // Not precise a lot.
        float networkFar = (float)m_Camera.farClipPlane;
        float networkNear = (float)m_Camera.nearClipPlane;

        stream.Serialize(ref networkPosition);
        stream.Serialize(ref handlePosition);
        stream.Serialize(ref networkForward);
        stream.Serialize(ref networkFov);
        stream.Serialize(ref networkFar);
        stream.Serialize(ref networkNear);

        if (stream.isReading)
        {
            syncStartPosition = m_Camera.transform.position;
            syncEndPosition = networkPosition;
            syncMoveForward = syncEndPosition - syncStartPosition;
            // Receivers more than 3 units off jump to the received position instead of keeping the
            // old one.
            if ((networkPosition - syncStartPosition).sqrMagnitude > 9.0f)
            {
                m_Camera.transform.position = networkPosition;
            }

            syncStartForward = m_Camera.transform.forward;
            // A zero forward would be an invalid facing, so the previous syncEndForward is kept.
            m_Camera.transform.forward = syncEndForward = (networkForward != Vector3.zero ? networkForward : syncEndForward);

            // A non-zero handle is an explicit snap from the writer and wins over the position
            // above.
            if (handlePosition != Vector3.zero)
                m_Camera.transform.position = handlePosition;

            m_Camera.fieldOfView = networkFov;
            m_Camera.farClipPlane = networkFar;
            m_Camera.nearClipPlane = networkNear;
        }

        if (stream.isWriting)
        {
            lastPosition = m_Camera.transform.position;
        }
    }

    /// <summary>
    /// In camera mode only camera data is exchanged. Otherwise the order is position, forward,
    /// speed and a wrap field, then the animation id and wrap mode when an animation exists, and
    /// finally HP.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // Camera
        if (m_Camera != null)
        {
            SyncCamera(stream, info);
            return;
        }

        // Skip null frame
        if (!character)
            return;

        if (stream.isWriting && lastActiveSelf != character.activeSelf)
            lastActiveSelf = character.activeSelf;

        if (!character.activeSelf)
            return;

        // Prefers the APControl anchor over the model root.
        Vector3 networkPosition = APControl != null ? APControl.position : character.transform.position;
        Vector3 networkForward = character.transform.forward;
        // Speed used when there is no controller to ask.
        float networkSpeed = 5.0f;
        if(ictrl!=null) networkSpeed = ictrl.GetMoveSpeed();
        int networkWrapMode = -1;
        stream.Serialize(ref networkPosition);
        stream.Serialize(ref networkForward);
        stream.Serialize(ref networkSpeed);
        stream.Serialize(ref networkWrapMode);

        if (stream.isReading)
        {
            float now = Time.realtimeSinceStartup;
            float predictTime = (float)(Network.time - info.timestamp);
            // Measured in realtime between received packets.
            syncDelay = now - lastSyncTime;
            lastSyncTime = now;

            syncStartPosition = character.transform.position;
            syncEndPosition = networkPosition;
            // Targets are stored here and applied gradually by Update on the receiving peer.
            syncMoveForward = syncEndPosition - syncStartPosition;
            syncStartForward = character.transform.forward;
            syncMoveSpeed = networkSpeed;

            character.transform.forward = syncEndForward = (networkForward != Vector3.zero ? networkForward : syncEndForward);
        }

        if( _charAnimation != null ) {
            // Negative ids and wrap modes are clamped to 0 before sending, so -1 goes out as 0.
            int now_play_id = charAnimation.GetPlayingAnimationID;
            if (now_play_id < 0)
            {
                now_play_id = 0;
            }			
            int now_wrap_mode = charAnimation.PlayingAnimationWrapMode;
            if (now_wrap_mode < 0)
            {
                now_wrap_mode = 0;
            }
            stream.Serialize(ref now_play_id);
            stream.Serialize(ref now_wrap_mode);

					// The clip restarts only when it is not already playing, so repeated packets
					// do not reset it every tick.
					if (stream.isReading && now_play_id >= 0 && charAnimation.IsPlaying(now_play_id) == false)
						charAnimation.Play(now_play_id, now_wrap_mode);
				}
			SyncCharAttribute(stream, info);
	}

    /// <summary>
    /// The writer sends the HP getter's value, refreshed from the controller on the owner. The
    /// reader goes through the HP setter, so damage numbers, flash and OnDead fire.
    /// </summary>
    void SyncCharAttribute(BitStream stream, NetworkMessageInfo info)
    {
        int sendHP = HP;

        stream.Serialize(ref sendHP);
        if (stream.isReading && HP != sendHP )
        {
            HP = sendHP;
        }
    }

    /// <summary>
    /// Owner-side cleanup happens once both targets are gone. Only non-owning connected peers move
    /// toward the received targets, trying pc, then dobj, then the model transform, then the
    /// camera.
    /// </summary>
    void Update()
    {
        if (!initialized)
        {
            return;
        }
        // server del remote
        if (networkView.isMine && initialized && character == null && m_Camera == null )
        {
            // Clears buffered RPCs first so peers that join later do not rebuild the destroyed
            // object.
            Network.RemoveRPCs(networkView.viewID);
            Network.Destroy(networkView.viewID);
        }

        if (character == null && m_Camera == null)
            return;

        if (!networkView.isMine && Network.peerType != NetworkPeerType.Disconnected)
        {
           

            if (pc != null)
            {
                SyncPosition(pc);
            }
            else if (dobj != null)
            {
                SyncDobject(dobj);
            }
            else if( character != null)
            {
                SyncPosition(character.transform);
            }
            else if (m_Camera != null)
            {
                SyncPosition(m_Camera.transform);
            }			
        }
    }

    /// <summary>
    /// Snaps when more than 10 units away (squared 100). Otherwise it steps along syncMoveForward,
    /// so covering the gap takes about 1/speed seconds whatever its length, and it snaps once the
    /// target lies behind the step direction.
    /// </summary>
    private void SyncPosition( Transform target )
    {
        float shouldFixDistanceSQ = (target.position - syncEndPosition).sqrMagnitude;
        if (shouldFixDistanceSQ > 100)
        {
            target.position = syncEndPosition;
        }
        if (target.position != syncEndPosition)
        {
            // 減少抖動
            target.transform.position += syncMoveForward * Time.deltaTime * syncMoveSpeed;
            Vector3 diff = syncEndPosition-target.transform.position;
            // The normalised vectors cancel when the step overshot. From (0,0,0) to (1,0,0) at
            // speed 5 with dt 0.3, the step reaches (1.5,0,0), diff points -x, the sum is 0, and
            // the position snaps to (1,0,0).
            if ((diff.normalized+syncMoveForward.normalized).sqrMagnitude < 0.01f)
            {
                target.transform.position = syncEndPosition;
            }
        }

        if (target.transform.forward != syncEndForward)
            target.transform.forward = syncEndForward;

        // The shape is refreshed only when it collides and has moved, then its grid cells are
        // rebuilt and rescanned.
        if (Shape != null && 
            CollisionShape.HaveCollision(Shape.gameObjectType) && Shape.AABB.center != target.position)
        {
            Shape.UpdateShape(target.position);
            if (Scene3D.Scene3DInstance != null && Scene3D.Scene3DInstance.GridSystem != null)
            {
                Shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
                Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
            }
        }
    }

    /// <summary>
    /// DObjects jump straight to the received position and facing, with no interpolation.
    /// </summary>
    private void SyncDobject(DObjectController dobjCtrl)
    {
        if (dobjCtrl.Position != syncEndPosition)
        {
            dobjCtrl.Position = syncEndPosition;
        }

        if (dobjCtrl.Face != syncEndForward)
            dobjCtrl.Face = syncEndForward;

        if (Shape != null && Shape.AABB.center != dobjCtrl.Position)
        {
            Shape.UpdateShape(dobjCtrl.Position);
            if (Scene3D.Scene3DInstance != null && Scene3D.Scene3DInstance.GridSystem != null)
            {
                Shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
                Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
            }
        }
    }

    /// <summary>
    /// Uses the same overshoot stepping as the Transform version, but through SetPosition and the
    /// movable's position. Nothing happens while movable is null.
    /// </summary>
    private void SyncPosition(PCController pcCtrl )
    {
        if (pcCtrl.movable != null)
        {
            // 讓主角以外的走路看起來能一致
            if (pcCtrl.movable.GetCurrPos != syncEndPosition)
            {
			// 減少抖動
			pcCtrl.SetPosition(pcCtrl.Position + syncMoveForward * Time.deltaTime * syncMoveSpeed);
                Vector3 diff = syncEndPosition - pcCtrl.movable.GetCurrPos;
                if ((diff.normalized + syncMoveForward.normalized).sqrMagnitude < 0.01f)
                {
                    pcCtrl.SetPosition(syncEndPosition);
                }
            }

            if (pcCtrl.Face != syncEndForward)
                pcCtrl.Face = syncEndForward;
        }
    }
    #endregion //Sync

    #region Damage/Heal
    #region Damage/Heal Show/InfoBoard
    /// <summary>
    /// value is old HP minus new HP. 0 shows nothing, 1 and above 1 add damage bars with different
    /// first flags and flash, and negatives add a heal bar. It reads Scene3D.Scene3DInstance and
    /// character.transform directly, so both must exist whenever HP changes.
    /// </summary>
    private void ShowInfoBoard(int value)
    {
        if( value == 0 )
            return;
        

        if (value == 1)
        {
			Scene3D.Scene3DInstance.GameUI.AddDamageBar(true, value, character.transform, pc != null,EDamageType.Normal,false,Scene3D.Scene3DInstance.IsMainPC(character));
            HitFlash();
        }
        else if (value > 1)
        {
			Scene3D.Scene3DInstance.GameUI.AddDamageBar(false, value, character.transform, pc != null,EDamageType.Normal,false,Scene3D.Scene3DInstance.IsMainPC(character));
            HitFlash();
        }
        else if (value < 0)
		        {
			Scene3D.Scene3DInstance.GameUI.AddHealBar(value, character.transform, HUDDamage.Type.HEALHP);
		        }
		    } 

    /// <summary>
    /// Only flashes when a HitFlash component was set up.
    /// </summary>
    private void HitFlash()
    {
        if (hitFlash != null)
        {
	            hitFlash.Flash();
        }
    }

    #endregion // Damage/Heal Show/InfoBoard
    #endregion // Damage/Heal

    #region InterAct
    /// <summary>
    /// Interaction messages are dropped when there is no controller.
    /// </summary>
    private void InterAct(InterActiveInfo info)
    {
        if (ictrl != null)
            ictrl.InterAct(info);
    }

    #endregion // InterAct

    #region SyncLocal
    /// <summary>
    /// Returns null without a controller transform. It reuses a sync object already sitting on the
    /// controller's parent. Otherwise it creates one grouped by this player's id, announces it with
    /// a buffered RPC, and inserts it between the controller and its old parent. It always ends by
    /// resending attributes, which does nothing on clients.
    /// </summary>
    public static NetworkRemoteCharacter SyncLocalPlayer(
	    IController iCtrl,
        string modelName, int poseID, int boss, int wingID, int active,
	        EICtrlType ICtrlType, CampType Camp)
    {
        if (iCtrl == null || iCtrl.UnityTransform == null)
            return null;

        NetworkRemoteCharacter ret = null;

        if (iCtrl.UnityTransform.parent != null)
	        ret = iCtrl.UnityTransform.parent.gameObject.GetComponent<NetworkRemoteCharacter>();

        if (ret == null)
	        {
		        // Handle remote player
		        int clientId = 0;
		        NetworkPlayer player = Network.player;
		        clientId = Convert.ToInt32(player.ToString());
		        GameObject o = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0)as GameObject;
		        o.networkView.group = clientId;
		        o.name = string.Format("_Local_PC_{0}", o.networkView.viewID);
		
		        ret = o.GetComponent<NetworkRemoteCharacter>();
        ret.Initialize(iCtrl.UnityTransform.gameObject, poseID, false, iCtrl.Shape);

		        // The argument order and types must match RPC_CreateRemotePlayer, with enums sent
		        // as int. OthersBuffered also reaches peers that join later.
		        o.networkView.RPC("RPC_CreateRemotePlayer", RPCMode.OthersBuffered, 
		            modelName, 
			            poseID, boss, wingID, active,
			            (int)ICtrlType, (int)Camp,
		            clientId);

		        Transform prevTransform = iCtrl.UnityTransform.parent;
		        o.transform.parent = prevTransform;
		        // The chained assignment zeroes both the local position and the local rotation.
		        o.transform.localPosition = o.transform.localEulerAngles = Vector3.zero;

		        iCtrl.UnityTransform.parent = o.transform;

		if (NetworkController.debug)
			Debug.Log(("Sending SyncLocalPlayer.").Colored(Network.isServer ? NetworkController.ServerColor : NetworkController.ClientColor));
	}

	        ret.SyncCharAttribute();
	        return ret;
	    }

	    #region CreateRemotePlayer
	    /// <summary>
	    /// The server rebuilds the hero from data looked up by the sender's IP, marks it as enemy
	    /// and registers it. Clients build a remote model. Both then bind it, apply the active flag
	    /// (1 means active), and clients add a wing when wingID is not -1.
	    /// </summary>
	    [RPC]
	    void RPC_CreateRemotePlayer(
	        string modelName, 
			        int poseID, int boss, int wingID, int active,
			        int ICtrlType, int Camp, int clientId,
	        NetworkMessageInfo info)
		        {
				        if (info.networkView.isMine)
		            return;
		
		        string ip = info.sender.ipAddress;
		        networkView.group = clientId;
		        this.name = string.Format("_Remote_PC_{0}", info.networkView.viewID);
		        EICtrlType eCtrlType = (EICtrlType)ICtrlType;
		        CampType eCamp = (CampType)Camp;
		
		        GameObject instance = null;
		        if (NetworkServerMain.Instance != null)
		        {
		            // Handle by Server
		            Hero h = NetworkServerMain.Instance.FindHeroData(ip, modelName, poseID, wingID);
		            if (h != null)
		            {
            instance = CharMaker.CreateCharacter(h, eCtrlType, eCamp, false);
		                if (instance != null)
		                {
		                    PCController pc = instance.gameObject.GetComponentInChildren<PCController>();
		                    if (pc != null)
		                    {
		                        pc.networking = this;
		                        pc.teamType = PCController.TeamType.Enemy;
		                        // Disabling the controller stops Unity's own Update calls on it.
		                        pc.enabled = false;
		
		                        if (NetworkServerMain.Instance.SyncEnemyPlayer != null)
		                        {
		                            NetworkServerMain.Instance.SyncEnemyPlayer(pc);
		                        }
		                    }
		
					            // Add to Server's memory
					            NetworkServerMain.Instance.AddTeamMember(ip, instance);
					            if (NetworkController.debug)
						            Debug.Log(("Create Remote Player(PCController).").Colored(NetworkController.ClientColor));
						        }
		            }
		        }
		        else
		        {
		      instance = CharMaker.CreateRemotePlayerCharacter(
			          modelName, poseID, 0, null);
					        if (NetworkController.debug)
						        Debug.Log(("Create Remote Player(RemotePlayerCharacter).").Colored(NetworkController.ClientColor));
					    }
		        if (instance != null)
		        {
					        Initialize(instance, poseID);
			
			        instance.gameObject.SetActive(active == 1);
			
						        if (NetworkServerMain.Instance == null && wingID != -1)
			        {
			            GameObject wingObj = CharMaker.CreateWingFor(instance, wingID);
						            PCController.MakeWingData(wingObj, ref wingRenderable, ref wingCastShadows, _charAnimation as CharAnimation);
						        }

					        // On the server this sends attributes for the new model, and on
					        // clients it returns at once.
					        SyncCharAttribute();
					    }
		    }
    #endregion // CreateRemotePlayer

    #region CreateNPCBy
    /// <summary>
    /// 以 GameObject. 目前用在 Monster. 還有其他種傳入型態的 function
    /// </summary>
    public static NetworkRemoteCharacter CreateLocalNpc(
	        GameObject RemoteCharacter,
	        string modelName,
	        int poseID, int boss, int wingID, int active)
	    {
        if (Network.isClient)
            return null;

        // Handle NPC
        IController ictrl = RemoteCharacter.GetComponent<IController>();
        if (ictrl != null && ictrl.networking != null)
	        {
            ictrl.networking.SyncCharAttribute();
            return ictrl.networking;
	        }

        GameObject o = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject;
        o.name = string.Format("_Local_NPC_{0}", o.networkView.viewID);
        NetworkRemoteCharacter n = o.GetComponent<NetworkRemoteCharacter>();
        n.Initialize(RemoteCharacter, poseID);

        int isBuilding = 0;
        CharAnimation ca = n._charAnimation as CharAnimation;
        if( ca != null )
            isBuilding = ca.IsBuilding ? 1 : 0;

        o.networkView.RPC("RPC_CreateRemoteNpc", RPCMode.OthersBuffered, 
            modelName, poseID, boss, wingID, active, isBuilding);

				        if (NetworkController.debug)
					        Debug.Log(("Sending Create NPC.").Colored(NetworkController.ServerColor));

				        n.SyncCharAttribute();
        return n;
	    }

    /// <summary>
    /// The model is parented under this sync object, which Initialize puts under the collector. An
    /// isBuilding of 1 means true.
    /// </summary>
    [RPC]
    void RPC_CreateRemoteNpc(
	        string modelName,
			        int poseID, int boss, int wingID, int active, int isBuilding,
	        NetworkMessageInfo info)
	    {
        this.name = string.Format("_Remote_NPC_{0}", info.networkView.viewID);
        GameObject instance = CharMaker.CreateRemoteCharacter(modelName, wingID);
				        if (instance != null)
				        {
					        instance.transform.parent = this.transform;
				            instance.gameObject.SetActive(active == 1);

           Initialize(instance, poseID, isBuilding == 1);
					    }
        if (NetworkController.debug)
            Debug.Log(("Create Remote NPC.").Colored(NetworkController.ClientColor));
    }
    #endregion// CreateNPCBy

    #region CreateTrap
    /// <summary>
    /// Sends the current collision shape first, then tells others to refresh lighting. networking
    /// must be a NetworkRemoteCharacter for the cast to work.
    /// </summary>
    public static void ResetCanBeAttackTrap(TrapController trap)
    {
        if (trap.networking != null)
        {
            (trap.networking as NetworkRemoteCharacter).SyncCollisionShape();

            if (NetworkController.debug)
                Debug.Log(("Sending ResetCanBeAttackTrap.").Colored(NetworkController.ServerColor));
            trap.networking.networkView.RPC("RPC_resetCanBeAttackTrap", RPCMode.Others);
        }
    }
    [RPC]
    void RPC_resetCanBeAttackTrap()
    {
        if (character != null)
        {
            SetLighting(character);
        }
    }
    /// <summary>
    /// Light probes are turned on only in ARAM modes, and shadows are turned off for every child
    /// renderer.
    /// </summary>
    static void SetLighting(GameObject _object)
    {
        bool useLightProbes = Scene3D.Scene3DInstance != null && Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory);
        _object.GetComponentsInChildren<Renderer>( tempRenderers );
        for( int i = 0, count = tempRenderers.Count; i < count; ++i )
        {
            tempRenderers[i].useLightProbes = useLightProbes;
            tempRenderers[i].receiveShadows = false;
        }
    }
    #endregion // CreateTrap
    #endregion // SyncLocal

    #region Reset
    /// <summary>
    /// Only the owner sends, and the reset is not buffered. Receivers reactivate the model, place
    /// it and relight it.
    /// </summary>
    public static void ResetLocalNpc(NetworkRemoteCharacter npc, GameObject pos)
    {
        if (npc && npc.networkView && npc.networkView.isMine)
        {
            npc.networkView.RPC("RPC_ResetRemoteNpc", RPCMode.Others, pos.transform.position, pos.transform.forward);
            if (NetworkController.debug)
                Debug.Log(("Sending Reset NPC.").Colored(NetworkController.ServerColor));

        }
    }

    [RPC]
    void RPC_ResetRemoteNpc(Vector3 Position, Vector3 Forward)
    {
        if (character != null)
        {
            character.SetActive(true);
            character.transform.position = Position;
            character.transform.forward = Forward;
            SetLighting(character);
        }
        if (NetworkController.debug)
            Debug.Log(("Reset Remote NPC.").Colored(NetworkController.ClientColor));
    }

    /// <summary>
    /// poseID -1 skips animation setup. The buffered RPC carries what receivers need to rebuild and
    /// configure the object.
    /// </summary>
    public static NetworkRemoteCharacter SyncDObjectData(DObjectController dobject, float attr_rate, int LevelID)
    {
        GameObject o = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject;
        o.name = string.Format("_Local_DObject_{0}", o.networkView.viewID);
        NetworkRemoteCharacter ret = o.GetComponent<NetworkRemoteCharacter>();
        ret.Initialize(dobject.gameObject, -1,false, dobject.Shape);
        o.networkView.RPC("RPC_CreateRemoteDObject", RPCMode.OthersBuffered, dobject.ModelName, attr_rate, dobject.monsterID, LevelID, dobject.DObjectType);
        if (NetworkController.debug)
            Debug.Log(("Sending Create DObject.").Colored(NetworkController.ServerColor));

        return ret;
    }

    /// <summary>
    /// After the model is built, CharMaker.SyncDObject applies the received rate, monster and level
    /// data.
    /// </summary>
    [RPC]
    void RPC_CreateRemoteDObject(string ModelName, float attr_rate, int monsterID, int LevelID, string DObjectType, NetworkMessageInfo info)
    {
        this.name = string.Format("_Remote_NPC_{0}", info.networkView.viewID);
        GameObject instance = CharMaker.CreateRemoteCharacter(ModelName, -1, Scene3D.Scene3DInstance != null ? Scene3D.Scene3DInstance.loader : null);
        if (instance != null)
        {
            instance.transform.parent = this.transform;
            instance.SetActive(true);
            Initialize(instance, -1);
        }

        DObjectController d = instance.GetComponent<DObjectController>();
        if (d != null)
        {
            CharMaker.SyncDObject(d, attr_rate, monsterID, LevelID, DObjectType);
        }

        if (NetworkController.debug)
            Debug.Log(("Create Remote NPC.").Colored(NetworkController.ClientColor));

    }
    #endregion //Reset


    /// <summary>
    /// Create a Remote Camera.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public static GameObject SyncMyCamera(Camera c)
    {
        int clientId = 0;
        NetworkPlayer player = Network.player;
        clientId = Convert.ToInt32(player.ToString());
        GameObject o = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0)as GameObject;
        o.networkView.group = clientId;
        o.name = string.Format("_Local_Camera_{0}", o.networkView.viewID);
        NetworkRemoteCharacter ret = o.GetComponent<NetworkRemoteCharacter>();
        ret.Initialize(c);

        if (NetworkController.debug)
            Debug.Log(("Sending Remote Camera.").Colored(NetworkController.ServerColor));

        o.networkView.RPC("RPC_CreateCamera", RPCMode.OthersBuffered, clientId);

        Transform prevTransform = c.transform.parent;
        if (prevTransform != null)
        {
            o.transform.parent = prevTransform;
            o.transform.localPosition = o.transform.localEulerAngles = Vector3.zero;
        }

        return o;
    }

    /// <summary>
    /// Camera.main is recorded before the new camera exists, so OrigCamera stays the previous main
    /// camera.
    /// </summary>
    [RPC]
    void RPC_CreateCamera(int cliendID, NetworkMessageInfo info)
    {
        this.name = string.Format("_Remote_Camera_{0}", info.networkView.viewID);

        OrigCamera = Camera.main;
        GameObject cameraInstance = new GameObject(this.name, typeof(Camera));
        Camera c = cameraInstance.GetComponent<Camera>();

        c.transform.parent = this.transform;
        c.gameObject.SetActive(true);

        Initialize(c);
        if (NetworkController.debug)
            Debug.Log(("Create Remote Camera.").Colored(NetworkController.ClientColor));
    }

    /// <summary>
    /// Shape must be set. The data goes out as MiniJSON text, not buffered, so only peers connected
    /// now receive it.
    /// </summary>
    public void SyncCollisionShape()
    {
        string shapeBindData = MiniJSON.Json.Serialize(Shape.ToData());

        if (NetworkController.debug)
        {
            string debugString = "Sending Sync CollisionShape :" + name;
            Debug.Log(debugString.Colored(Network.isClient ? NetworkController.ClientColor : NetworkController.ServerColor));
        }
        networkView.RPC("RPC_SyncCollisionShape", RPCMode.Others, shapeBindData);
    }
    /// <summary>
    /// Prefers the DObject's shape, then any existing one, and otherwise adds a new component. It
    /// sets the owner from the controller, or from the model when there is none, then moves the
    /// shape and registers it in the grid.
    /// </summary>
    [RPC]
    void RPC_SyncCollisionShape(string data)
    {
        Dictionary<string, object> dic = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;

        if (dobj != null)
        {
            Shape = dobj.Shape;
        }
        if (Shape == null)
        {
            Shape = gameObject.AddComponent<CollisionShape>();
        }

        if (Shape != null)
        {
            Shape.SyncData(dic);

            Vector3 Pos = Vector3.zero;
            if (ictrl != null)
            {
                Shape.Owner = ictrl.UnityTransform;
                Shape.m_Ctrl = ictrl;
                Pos = ictrl.UnityTransform.position;
            }
            else
            {
                Shape.Owner = character.transform;
                Pos = character.transform.position;
            }

            Shape.UpdateShape(Pos);
            if (Scene3D.Scene3DInstance != null && Scene3D.Scene3DInstance.GridSystem != null)
            {
                Shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
                Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
            }


        }
    }

    public void SendDObjectExplode()
    {
        if (NetworkController.debug)
            Debug.Log(("Sending DObject Explode().").Colored(NetworkController.ServerColor));
        networkView.RPC("RPC_DObjectExplode", RPCMode.Others);
    }

    /// <summary>
    /// The explosion is done by applying the object's full MaxHP as damage through EmptyHit.
    /// </summary>
    [RPC]
    void RPC_DObjectExplode()
    {
        if (NetworkController.debug)
            Debug.Log(("DObject Explode().").Colored(NetworkController.ClientColor));
        if (dobj != null)
        {
            int attr_Hp = dobj.CharAttr.MaxHP;
            //court 宣告在 EmptyHit(), return 
            dobj.EmptyHit(null, attr_Hp);
        }
    }
		
		public void PlayIn()
		{
        if (NetworkController.debug)
            Debug.Log(("Sending PC PlayIn().").Colored(NetworkController.ServerColor));
        networkView.RPC("RPC_PlayIn", RPCMode.Others);
		}
		
		/// <summary>
		/// Makes the remote player visible and runs its enter sequence; it does nothing unless a
		/// PCController is bound.
		/// </summary>
		[RPC]
		void RPC_PlayIn()
		{
        if (NetworkController.debug)
            Debug.Log(("PC PlayIn().").Colored(NetworkController.ClientColor));
        if (pc != null)
		    {
		        pc.SetVisible(true);
		        pc.PCIn();
		    }
    }

    #region Character Attribute
    /// <summary>
    /// 因為遠程還沒建立完成Attribute對象 所以資料無法及時填入。
    /// 改成等RemoteChar建立完成後，再要求同步資料一次。
    /// </summary>
    public void SyncCharAttribute()
    {
        if (Network.isClient || ictrl == null || ictrl.CharAttr == null)
            return;

        OwnCharacterAttribute = true;
        AttributSynced = true;
        MaxHP = ictrl.CharAttr.MaxHP;
        _Hp = ictrl.CharAttr.HP;
        Camp = ictrl.Camp;
        networkView.RPC("RPC_SyncCharAttribute", RPCMode.OthersBuffered, MaxHP, _Hp, (int)Camp);
    }

    /// <summary>
    /// Stores HP directly rather than through the setter, so no damage numbers or death handling
    /// fire. Enemy camp gets a blue bar and every other camp a red one.
    /// </summary>
    [RPC]
    void RPC_SyncCharAttribute(int _MaxHP, int _HP, int _Camp)
    {
        OwnCharacterAttribute = false;
        AttributSynced = true;
        MaxHP = _MaxHP;
        _Hp = _HP;
        Camp = (CampType)_Camp;
        HUDGameUI.BindHUD(character, ref HUDObj, Camp == CampType.EnemyCamp ? HUDHPBarSprite.BarColor.Blue : HUDHPBarSprite.BarColor.Red);
    }

    #endregion // Character Attribute

    #region Action on both Client / Server
    public enum SendType
    {
        ToServer,
        ToClient,
        ToAll,
        ToOther
    }
    /// <summary>
    /// ToAll uses RPCMode.All, and every other type keeps RPCMode.Others. ToClient returns on
    /// clients and ToServer returns on the server. The message is wrapped under the key chosen by
    /// type.
    /// </summary>
    public void SendNetworkingMessage(Dictionary<string, object> message, SendType sendType, MessageType type = MessageType.None)
    {
        if (tmp == null)
            tmp = new Dictionary<string, object>();
        else
            tmp.Clear();

        RPCMode mode = RPCMode.Others;
        switch (sendType)
        {
            case SendType.ToAll: mode = RPCMode.All; break;
            case SendType.ToClient: if (Network.isClient) return; break;
            case SendType.ToServer: if (Network.isServer) return; break;
        }

        // Assert (message != null)
        switch (type)
        {
            case MessageType.InterActInfo: tmp.Add(NetworkMessageKeys.InterActInfo, message); break;
            default: return;
        }

        string json = MiniJSON.Json.Serialize(tmp);
        SendNetworkingMessage(json, mode);

    }

    /// <summary>
    /// When no known key is present, type stays None and DoGameAction ignores it.
    /// </summary>
    void DecodeMessage(string json)
    {
        Dictionary<string, object> messageDict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        Dictionary<string, object> data = null;
        MessageType type = MessageType.None;

        if (messageDict.ContainsKey(NetworkMessageKeys.InterActInfo))
        {
            type = MessageType.InterActInfo;
            data = messageDict[NetworkMessageKeys.InterActInfo] as Dictionary<string, object>;
        }

        DoGameAction(type,data);
    }

    void DoGameAction(MessageType type, Dictionary<string, object> data)
    {
        switch (type)
        {
            case MessageType.InterActInfo:
                InterActiveInfo info = InterActiveInfo.GetData(data);
                InterAct(info);
                break;
        }
    }
    #endregion

    #region Send Networking Message
    /// <summary>
    /// Empty JSON is not sent.
    /// </summary>
    void SendNetworkingMessage(string json, RPCMode mode = RPCMode.Others)
    {
        if (string.IsNullOrEmpty(json))
            return;
        networkView.RPC("RPC_SendNetworkingMessage", mode, json);
    }

    /// <summary>
    /// With ToAll this also runs on the sender.
    /// </summary>
    [RPC]
    void RPC_SendNetworkingMessage(string json)
    {
        DecodeMessage(json);
    }
    #endregion
}
