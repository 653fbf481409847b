/*
 * Represents one exit of a dungeon room. Dungeon.Init builds it from a layout record with
 * InitExit, and links it to its target with ConnectExit when the record names one. On the room's
 * first entry, GoToDungeonRoom calls InitRoomDefault, which gives the exit a CollisionShape on the
 * room's grid and adds the exit's cells to the caller's door list. The exit's parent is its room,
 * and the room's parent is the Dungeon; both are looked up lazily. Later, OpenDoor and CloseDoor
 * switch the shape's grid type, the CheckExit family tests whether a controller is within the
 * squared radius, and ToData writes the record back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DungeonRoomExit : MonoBehaviour
{
    //# Attribute
    private string exitID;
    public string ExitID { get { return exitID; } }

   /// <summary>
   /// Cached once found: the Dungeon component on the room's parent. It stays null, and is looked
   /// up again, while the exit or its room has no parent.
   /// </summary>
   private Dungeon m_pDungeon = null;
   public Dungeon Dungeon
   {
      get
      {
         if( m_pDungeon == null 
            && Room != null 
            && Room.transform.parent != null )
         {
            m_pDungeon = Room.transform.parent.GetComponent<Dungeon>() ;  
         }
         return m_pDungeon ;     
      }
   }

    private DungeonRoom m_pRoom = null;
    /// <summary>
    /// The DungeonRoom on this exit's parent, cached on the first successful lookup; Dungeon.Init
    /// parents each exit to its room's object.
    /// </summary>
    public DungeonRoom Room
    {
        get
        {
            if (m_pRoom == null
                && transform.parent != null)
            {
                m_pRoom = transform.parent.GetComponent<DungeonRoom>();
            }
            return m_pRoom;
        }
    }
    /// <summary>
    /// When this is set, TargetRoomID and TargetExitID read through it; otherwise they return the
    /// IDs stored by ConnectExit.
    /// </summary>
    public DungeonRoomExit TargetExit;
    private string _TargetRoomID;
    public string TargetRoomID
    {
        get
        {
            return TargetExit != null ? TargetExit.Room.RoomID : _TargetRoomID;
        }
    }
    private string _TargetExitID;
    public string TargetExitID
    {
        get
        {
            return TargetExit != null ? TargetExit.ExitID : _TargetExitID;
        }
    }
    public string ModelName;                //#Demo中地形等效果的Model，一个确定的场景包含了Floor、遮罩、透光贴图等物体
    public string DoorName;                 //#Demo中的大门Model，一个确定的大门模型
    /// <summary>
    /// Found in InitExit as children named ModelName and DoorName; each stays null when no such
    /// child exists, and the door and effect code then skips it.
    /// </summary>
    public GameObject Scene { get; private set; }
    public GameObject Door { get; private set; }

    /// <summary>
    /// Set in InitExit when DoorName contains "portal" in any letter case; CloseDoor and
    /// TargetPosition treat such exits apart.
    /// </summary>
    public bool containsPortal;
    public int poseID;
    public int ConnectID;
    /// <summary>
    /// Those of the shape's touched grid vertices that lie inside its rectangle, gathered once by
    /// AddAllVertices; TargetPosition returns the first unblocked one.
    /// </summary>
    private List<GridVertex> verticesInExit = new List<GridVertex>();
    public CollisionShape Shape;

    /// <summary>
    /// The rectangle's size before UpdateShape stretches it, kept so the scaling always starts from
    /// the original size.
    /// </summary>
    private float origRectWidth;
    private float origRectHeight;                   // #The width and height of the original rect 
    public Vector2 Position2D;

    public bool isCutsceneObject;
    //兼容关卡中可以标记数据来连接出口和房间
    //只要出口有指向，就有新的hasTarget=true
    public bool hasTarget;

    /// <summary>
    /// Added by InitExitAnimation; OpenDoor plays the door and CloseDoor closes it only when it
    /// exists.
    /// </summary>
    private ExitAnimation exitAnimation;           // Animation within this exit

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #region Init from data 读取模型数据 => 编辑器 => 初始化 ... => 编辑器
    /// <summary>
    /// ExitID and ModelName must be in the record, or the lookups throw. DoorName, PoseID and
    /// ConnectID are optional; when present, the numeric ones must parse as ints. The object takes
    /// the exit ID as its name, which GoToDungeonRoom and FirstGoToRoom match against the entry
    /// exit ID.
    /// </summary>
    public void InitExit( Dictionary<string, object> data )
    {
        //#Init name
        gameObject.name = Convert.ToString( data[RoomExitDataKey.ExitID] );
        exitID = gameObject.name;

        ModelName = Convert.ToString( data[RoomExitDataKey.ModelName] );
        object door;
        if( data.TryGetValue( RoomExitDataKey.DoorName, out door ) )
            DoorName = door as string;
        if( data.TryGetValue( RoomExitDataKey.PoseID, out door ) )
            poseID = int.Parse( Convert.ToString( door ) );
        if( data.TryGetValue( RoomExitDataKey.ConnectID, out door ) )
            ConnectID = int.Parse( Convert.ToString( door ) );

        var ms=transform.Find(ModelName);
        if( ms!=null ) Scene=ms.gameObject;

        if( !String.IsNullOrEmpty( DoorName ) )
        {
            var sc=transform.Find(DoorName);
            if( sc!=null ) Door=sc.gameObject;
        }

        //#Init pos
        transform.position = DungeonEditor.LoadVector3Data( RoomExitDataKey.Pos, data );
        transform.forward = DungeonEditor.LoadVector3Data( RoomExitDataKey.Forward, data );
        transform.localScale = DungeonEditor.LoadVector3Data( RoomExitDataKey.Scale, data );

        // 门不用接收灯光阴影
        Renderer[] renders = GetComponentsInChildren<Renderer>();
        // Turns off shadow casting and receiving on every active renderer under the exit.
        for (int idx = 0; idx < renders.Length; idx++)
        {
            Renderer reder = renders[idx];
            reder.receiveShadows = false;
            reder.castShadows = false;
        }
        // 出口的大小
        SqrExitRadus = ExitRadus * ExitRadus;
        // 是否连接传送门
        containsPortal = !String.IsNullOrEmpty( DoorName ) && DoorName.ToLower().Contains("portal");
    }

    #endregion

    //## Create cube collision shape 生成出口碰撞区域
    public void InitRoomDefault(GridSystem GridSystem,List<Grid> exitGrids)
    {
        // Runs from GoToDungeonRoom while Shape is null, so once per exit. exitGrids gathers the
        // door cells of all the room's exits; the Contains checks keep each cell once.
        CharMaker.InitExit(this);

        Transform[] tcontrollerInExit = gameObject.GetComponentsInChildren<Transform>( true );
        BoxCollider mTorDoorColl = null;
        Collider collider = null;
        float exitDistance =  2.5f;
        // The search ends at the first child named with "door" or "Rocks" that carries a collider.
        // A BoxCollider leads to the door branch below; any other collider is only handed to the
        // floor shape.
        for (int i = 0, childrenCount = tcontrollerInExit.Length; i < childrenCount; i++)
        {
            Transform tobj = tcontrollerInExit[i];
            if (tobj.name.Contains("door") || tobj.name.Contains("Rocks"))
            {
                if (mTorDoorColl == null)
                {
                    mTorDoorColl = tobj.gameObject.GetComponent<BoxCollider>();
                }
                if (mTorDoorColl != null)
                {
                    collider = mTorDoorColl;
                }
                else
                {
                    collider = tobj.gameObject.GetComponent<Collider>();
                }
                if (collider != null)
                {
                    break;
                }
            }
        }

        // An exit leads on if ConnectExit stored a target exit ID that is neither empty nor the
        // text "null", or if it is the end room's end exit. Exits without a target never pass the
        // exit checks.
        hasTarget = ( _TargetExitID != "null" && !String.IsNullOrEmpty(_TargetExitID)) || (Room.RoomID == Dungeon.EndRoomID && ExitID == Dungeon.EndExitID);

        // A bare Cube with no children is a cutscene trigger, and its cells are not door cells.
        // Its squared radius comes from the default radius 2.5: 6.25 × 1.5 = 9.375. It is not
        // recomputed when SqrExitRadus changes below.
        if (ModelName == "Cube" && transform.childCount == 0)  
        {   
            isCutsceneObject = true;
            cutsceneSqrExitRadus = SqrExitRadus * 1.5f; 
        }

        // Grows an x/z bounding box over the shape's cells that overlap its rectangle; cells
        // already claimed by another exit are left out. The box's diagonal sets the radius. For
        // example, cells spanning 4 by 3 units give a diagonal of 5, a radius of (5 − 1) × 0.5 =
        // 2, and a SqrExitRadus of 4.
        if( mTorDoorColl != null ) //# door
        {
            Vector3 max = new Vector3(float.NegativeInfinity, 0, float.NegativeInfinity);
            Vector3 min = new Vector3(float.PositiveInfinity, 0, float.PositiveInfinity);
            Shape = gameObject.AddComponent<CollisionShape>();
            Shape.Init( mTorDoorColl, GameObjectType.SceneObjects );
            Shape.Owner = transform;

            Shape.InitGrids(GridSystem);
            Shape.FindNormalToCurrentZone();

            List<Grid> GridsInShape = Shape.GridsInShape;
            for( int i = 0; i < GridsInShape.Count; i++ )
            {
                Grid g = GridsInShape[i];
                if (!exitGrids.Contains(g) && Rectangle.RectangleToRectangle(Shape.Rectangle, g))
                {
                    if (!isCutsceneObject)
                    {
                        exitGrids.Add(g);
                    }
                    

                    //#Init door min and max point range
                    Vector3 Max = g.Bound.max;
                    Vector3 Min = g.Bound.min;
                    if (max.x < Max.x)
                        max.x = Max.x;
                    if (max.z < Max.z)
                        max.z = Max.z;

                    if (min.x > Min.x)
                        min.x = Min.x;
                    if (min.z > Min.z)
                        min.z = Min.z;
                }
            }

            
            exitDistance = Vector3.Distance(max, min);
            exitRadius = (exitDistance - 1) * 0.5f;
            SqrExitRadus = exitRadius * exitRadius;

            // Stored before UpdateShape(1.5) so the stretch starts from the collider's rectangle.
            origRectWidth = Shape.Rectangle.Width;
            origRectHeight = Shape.Rectangle.Height;

            UpdateShape(1.5f);
        }
        else        //#in floor
        {
            // Without a door box, the exit is a circle of fixed radius (5 − 1) × 0.5 = 2 with
            // SqrExitRadus 4, and its door cells are the cells the circle overlaps.
            exitDistance = 5.0f;
            exitRadius = (exitDistance - 1) * 0.5f;
            SqrExitRadus = exitRadius * exitRadius;

      
            Shape = gameObject.AddComponent<CollisionShape>();
            Shape.Init( transform, exitRadius, GameObjectType.SceneObjects );
            Shape.m_collider = collider;
            Shape.InitGrids(GridSystem);
            Shape.FindNormalToCurrentZone();

            
         
            List<Grid> GridsInShape = Shape.GridsInShape;

            for (int i = GridsInShape.Count, j = 0; j < i; j++)
            {
                Grid g = GridsInShape[j];
                if (!exitGrids.Contains(g) && Rectangle.RectangleToCircle(g, transform.position, exitRadius))
                {
                    if (!isCutsceneObject)
                    {
                       
                        exitGrids.Add(g);
                    }
                }
            }
        }
        //# 关卡中的动画道具，连起来的走出口下陷动画第一个动画对象立体阻挡对象
        if (isCutsceneObject)
        {
            // A cutscene trigger adds only the cell under its centre, in place of the cells
            // skipped above; this add has no Contains check.
            Grid block = GridSystem.GetGrid(transform.position);
            exitGrids.Add(block);
        }
        // The grid type sets how paths treat the exit. A target exit is an opened door, and a
        // cutscene trigger does not collide. Any other exit is a static scene obstacle and is also
        // put on the grid's static scan list.
        if (hasTarget)
        {
            Shape.gameObjectType = GameObjectType.OpenedDoor;
        }
        else if (isCutsceneObject)
        {
            Shape.gameObjectType = GameObjectType.NoCollision;
        }
        else
        {          
            Shape.gameObjectType = GameObjectType.SceneObjects;
            GridSystem.StaticScanListAdd(Shape);
        }

        // Runs for every type, after the type is settled, so the edge blocks and the dynamic scan
        // match it.
        Shape.SetGridEdgeBlock();
        GridSystem.DynamicScanListUpdate(Shape);
        
        //# Vertices
        Position2D = new Vector2(transform.position.x, transform.position.z);
        AddAllVertices();
    }

    /// <summary>
    /// Collects nothing when the shape has no rectangle or touches no vertices.
    /// </summary>
    void AddAllVertices()
    {
        if (Shape.Rectangle == null) return;
        if (Shape.TouchedGridVerticesCount > 0)
        {
            for (int i = 0, vtxCount = Shape.touchedGridVertices.Count; i < vtxCount; ++i)
            {
                GridVertex v = Shape.touchedGridVertices[i];
                if (Rectangle.PointToRectangle(v.Position, Shape.Rectangle))
                {
                    verticesInExit.Add(v);
                }
            }
        }
    }

    /// <summary>
    /// Scales only the rectangle's shorter side, or both sides when it is square, keeping its
    /// centre and angle. For example, at 1.5 a 4 × 1 rectangle becomes 4 × 1.5, and a 2 × 2 one
    /// becomes 3 × 3.
    /// </summary>
    void UpdateShape(float Scale)
    {
        //#Change collision shape range from origRect to graphic shape
        float diff = Scale;
        float width = origRectWidth;
        float height = origRectHeight;
        if (width > height)
            height *= diff;
        else if (width < height)
            width *= diff;
        else
        {
            width *= diff;
            height *= diff;
        }
        Shape.UpdateShape(Shape.Rectangle.Position, width, height, Shape.Rectangle.u.angle);
    }

    //Get entry pos for for set character's position 
    public Vector3 GetEntryPos()
    {
        float stepLength = 5.0f;
        Vector3 one = transform.position + transform.forward * stepLength;
        Vector3 two = transform.position - transform.forward * stepLength;

        Vector3 entryPos = Vector3.zero;

        if ((this.Room.transform.position - one).sqrMagnitude < (this.Room.transform.position - two).sqrMagnitude)
            entryPos = one;
        else
            entryPos = two;

        return entryPos;
    }

    #region Generate data for saving in xml 读取出口数据 => 计算数据 => 保存数据
    /// <summary>
    /// Stores the target only when both IDs are non-empty; the record must hold both keys, which
    /// Dungeon.Init checks first. hasTarget is derived from the stored exit ID in InitRoomDefault,
    /// so this must run before it.
    /// </summary>
    public void ConnectExit( Dictionary<String, object> data )
    {
        string targetRoomID = Convert.ToString( data[RoomExitDataKey.TargetRoomID] );
        string targetExitID = Convert.ToString( data[RoomExitDataKey.TargetExitID] );

        if( !String.IsNullOrEmpty( targetRoomID ) && !String.IsNullOrEmpty( targetExitID ) )
        {
            _TargetRoomID = targetRoomID;
            _TargetExitID = targetExitID;
        }
    }

    /// <summary>
    /// Get data for saving in xml
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, object> ToData()
    {
        // TargetRoomID and TargetExitID read through TargetExit when it is set, otherwise they
        // give the stored IDs. Pos, Forward and Scale are written as the live transform's values.
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add( RoomExitDataKey.ExitID, ExitID );
        data.Add( RoomExitDataKey.TargetRoomID, TargetRoomID );
        data.Add( RoomExitDataKey.TargetExitID, TargetExitID );
        data.Add( RoomExitDataKey.ModelName, ModelName );
        data.Add( RoomExitDataKey.DoorName, DoorName );
        data.Add( RoomExitDataKey.PoseID, this.poseID );
        data.Add( RoomExitDataKey.ConnectID, this.ConnectID );

        DungeonEditor.SaveVector3Data( transform.position, RoomExitDataKey.Pos, ref data );
        DungeonEditor.SaveVector3Data( transform.forward, RoomExitDataKey.Forward, ref data );
        DungeonEditor.SaveVector3Data( transform.localScale, RoomExitDataKey.Scale, ref data );

        return data;
    }
    #endregion

    public void InitExitAnimation( int poseID )
    {
        //# 门预设无动画
        if ( Door == null ) return;
        
        if (poseID<=0) return;

        exitAnimation = Door.AddComponent<ExitAnimation>();
        exitAnimation.Init(poseID, null);
        exitAnimation.dungeonRoomExit = this;
    }

    // Open the door
    public IEnumerator OpenDoor()
    {
        // In an expedition, an animated exit other than the end exit neither plays its door nor
        // becomes an opened door. Every other exit keeps closeExpeditionDoor true.
        bool openDoor = exitAnimation != null;
        bool expedition = Scene3D.Scene3DInstance.GameMode(Game.BattleType.Expedition);
        bool closeExpeditionDoor = true;
        if (openDoor && expedition)
        {
            openDoor = closeExpeditionDoor = ExitID == Dungeon.EndExitID;
        }

        // 先开门、再播出口特效，切换场景
        if (openDoor)
        {
            // Waits for the door animation to finish before the effects start.
            yield return StartCoroutine(exitAnimation.OpenDoor());  
        }

        // 除传送门外都有出口特效，前面开门了，这里就播放
        if (Scene != null && openDoor)
        {
			foreach (ParticleSystem ps in Scene.GetComponentsInChildren<ParticleSystem>()){
				if(ps.transform.CompareTag("KeepSFX")){
					ps.enableEmission = true;
				}
				ps.Play();
			}

            // The door sound plays only for the exit the party is heading to, and only when the
            // door sound table has a row named after the Scene object.
            if( TELRIRELMainController.Instance.nextExitID == ExitID)
            {
                if (CommonData.Instance.mDoorSoundTable.HasKey(Scene.name))
                {
                    string path = CommonData.Instance.mDoorSoundTable.GetValue<string>(Scene.name, "Sound");
                    Singleton<GameSoundManager>.Instance.PlaySoundSE(path, 0.3f);
                }
            }
        }

        // Only a target exit becomes an opened door, and the dynamic scan is updated only when the
        // scene has a grid.
        if (closeExpeditionDoor && hasTarget)
        {
            Shape.gameObjectType = GameObjectType.OpenedDoor;
            if (Scene3D.Scene3DInstance.GridSystem != null)
            {
                
                Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
            }
        }

        // GoToDungeonRoom clears doorOpenEnd on entry; it is set here in every case, even when no
        // door opened.
        Room.doorOpenEnd = true;
    }

    // Close the door
    public void CloseDoor()
    {
        //# 关掉出口特效
        if (Scene != null)
        {
            // Stops every effect under the Scene model, then sets the grid type. Portals and
            // cutscene triggers stop colliding, other target exits become closed doors, and exits
            // without a target keep their type. These branches use Scene3D's grid directly.
            ParticleSystem[] ps = Scene.GetComponentsInChildren<ParticleSystem>();
            for(int j = 0; j < ps.Length; j++)
            {
                ps[j].Stop();
            }
        }

        if (containsPortal || isCutsceneObject)
        {
            Shape.gameObjectType = GameObjectType.NoCollision;
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
        }
        else if (hasTarget)
        {
            //# 关门时出口接上其他区域
            Shape.gameObjectType = GameObjectType.ClosedDoor;
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
        }

        //# 关门动画
        if (exitAnimation != null)
        {
            exitAnimation.CloseDoor();
        }
    }

    /// <summary>
    /// 2.5 until InitRoomDefault recomputes it; InitExit squares this default into SqrExitRadus.
    /// </summary>
    float exitRadius = 2.5f;
    public float ExitRadus { get { return exitRadius; } }
    public float SqrExitRadus;
    public float cutsceneSqrExitRadus;
    /// <summary>
    /// Full 3D distance test, which CheckExit uses when the controller stands above the exit.
    /// </summary>
    bool _CheckExit(IController ic)
    {
        if( IsAIDoingNeverExit ) return false;

        if( hasTarget == false ) return false;

        Vector3 ipos = ic.Position;
        Vector3 dif = transform.position - ipos;

        if (isCutsceneObject)
        {
            return dif.sqrMagnitude < cutsceneSqrExitRadus;
        }

        return dif.sqrMagnitude < SqrExitRadus;
    }

    //#1 we want this exit trigger even we are on the different layer
    public bool CheckExitIgnoreY(IController ic)
    {
        if (IsAIDoingNeverExit) return false;

        if (hasTarget == false) return false;
        Vector3 dif = transform.position - ic.Position;
        dif.y = 0;
        return dif.sqrMagnitude < (isCutsceneObject ? cutsceneSqrExitRadus : SqrExitRadus);
    }


    /// <summary>
    /// Gives the same result as CheckExitIgnoreY, since both heights are taken out before the
    /// squared distance is compared.
    /// </summary>
    public bool NeedMoveAndOpenDoorCheck(IController ic)
    {
        if (IsAIDoingNeverExit) return false;

        if (hasTarget == false) return false;

        Vector3 ipos = ic.Position;
        ipos.y = 0;
        Vector3 dif = transform.position - ipos;
        dif.y = 0;
        return dif.sqrMagnitude < (isCutsceneObject? cutsceneSqrExitRadus:SqrExitRadus);
    }

    /// <summary>
    /// Above the exit, the radius applies. At or below it, the radius applies to the horizontal distance only.
    /// </summary>
    public bool CheckExit(IController ic)
    {
        // Example with SqrExitRadus 4: a controller 1.5 units above and 1.5 units across takes the
        // 3D test, and 2.25 + 2.25 = 4.5 is not below 4, so it is false. At or below the exit's
        // height only the 2.25 counts, which is true.
        if ( ic.Position.y > transform.position.y)
        {
            return _CheckExit(ic);
        }

        return CheckExitIgnoreY(ic);
    }

    //AI needs check at any time because of mercenaries has no AI, PCContrller can not disable AI, which is only true on mercenaries AI
    bool IsAIDoingNeverExit
    {
        // True while the main PC is AI-driven (AI enabled, no joystick move) and its AI's exitPos
        // differs from the next exit position, once all monsters are dead while building or chest
        // controllers remain. Every exit check then returns false.
        get
        {
            if( !TELRIRELMainController.Instance ) 
                return false ;
            if(TELRIRELMainController.Instance.MainPC.AI.enabled && !(((PCController)TELRIRELMainController.Instance.MainPC).getJoystickMove))
            {
                bool isExitNotReach = ((AutoCharAI)(TELRIRELMainController.Instance.MainPC.AI)).exitPos != TELRIRELMainController.Instance.nextExitPos;
                if (isExitNotReach && TELRIRELMainController.Instance.IsAllMonstersDead && TELRIRELMainController.Instance.iCtrlManager.DObjects.Count + TELRIRELMainController.Instance.iCtrlManager.Chest.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
    //Only in edit
    public bool InPCEntryPos(Bounds compareBound)
    {
        // Picks the same point as GetEntryPos and tests whether compareBound contains it.
        float stepLength = 5.0f;    
        Vector3 one = transform.position + transform.forward * stepLength;
        Vector3 two = transform.position - transform.forward * stepLength;

        Vector3 entryPos = Vector3.zero;

        if ((this.Room.transform.position - one).sqrMagnitude < (this.Room.transform.position - two).sqrMagnitude)
            entryPos = one;
        else
            entryPos = two;

        return compareBound.Contains(entryPos);
    }

    public Vector3 TargetPosition
    {
        get
        {
            // A position in any zone other than 0 is returned as is. Otherwise, an ordinary door
            // with gathered vertices gives its first vertex with no block; failing that, the
            // exit's own position is returned.
            Grid g = Scene3D.Scene3DInstance.GridSystem.GetGrid(transform.position);
            if( g.zone != 0 )
            {
                //# Outside
                return transform.position;
            }

            if (!containsPortal && !isCutsceneObject && Shape != null && verticesInExit.Count > 0)
            {
                for (int i = 0, vtxCount = verticesInExit.Count; i < vtxCount; ++i)
                {
                    if ((int)verticesInExit[i].blockedType == (int)GridBlockType.BlockNone)
                        return verticesInExit[i].Position;
                }
            }
            return transform.position;               //# For portal
        }
    }


}
