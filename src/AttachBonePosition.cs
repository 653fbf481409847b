/// <summary>
/// Pins this object to a named bone under Target. It caches every transform under Target with a
/// lowercased name and finds the bone by case-insensitive name. It then parents itself to that
/// bone, or, when a ProjectileComponent is present, stays unparented and is placed at the bone's
/// position plus Offset. Attaching happens by itself in Start, or earlier through either public
/// Attach overload, which runs the one-time setup first.
/// </summary>
public class AttachBonePosition : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject Target;

    public bool WorldSpace = true;

    public string BoneName;

    public UnityEngine.Vector3 Offset;

    public UnityEngine.Quaternion Rotation;

    private UnityEngine.Transform Bone;

    private UnityEngine.Transform _transform;

    /// <summary>
    /// Lets Initialize lowercase BoneName once, so the exact comparison in _FindBone matches the
    /// lowercased cached names.
    /// </summary>
    private bool boneNameTolower = true;

    private ProjectileComponent projectileComponent;

    public UnityEngine.Transform[] transforms;

    public string[] transformNames;

    /// <summary>
    /// _transform is set only by Initialize, so an earlier Attach call makes Start do nothing.
    /// </summary>
    private void Start() {
        if (_transform == null) {
            Initialize(true);
        }
    }

    /// <summary>
    /// Target itself is included, since GetComponentsInChildren also returns the root's own
    /// Transform. transformNames[i] always belongs to transforms[i].
    /// </summary>
    private void _InitBone() {
        transforms = Target.GetComponentsInChildren<UnityEngine.Transform>();
        transformNames = new string[transforms.Length];
        for (int i = 0; i < transforms.Length; i++) {
            transformNames[i] = transforms[i].name.ToLower();
        }
    }

    /// <summary>
    /// Sets _transform before calling Attach, so the nested Attach sees it non-null and does not
    /// re-enter Initialize. The cache is built only once and only when Target is set; with no
    /// Target, Attach just returns false.
    /// </summary>
    private void Initialize(bool getProjectile) {
        if (getProjectile && projectileComponent == null) {
            projectileComponent = GetComponent<ProjectileComponent>();
        }
        if (boneNameTolower && !string.IsNullOrEmpty(BoneName)) {
            boneNameTolower = false;
            BoneName = BoneName.ToLower();
        }
        _transform = transform;
        if (Target != null && (transforms == null || transformNames == null)) {
            _InitBone();
        }
        Attach(projectileComponent != null, (string)null);
    }

    private void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }

    public bool Attach(bool getProjectile, string pBoneName = null) {
        if (_transform == null) {
            Initialize(getProjectile);
        }
        // Refuses an object that already has a parent, so an attached object is not moved again.
        // This also fails when Target is not set.
        if (Target == null || _transform == null || _transform.parent != null || transforms == null || transformNames == null) {
            return false;
        }
        Bone = _FindBone(null);
        // BoneName is tried first. pBoneName is only a fallback and, when given, replaces BoneName
        // for later calls.
        if (Bone == null && pBoneName != null) {
            Bone = _FindBone(pBoneName);
        }
        return _Attach(getProjectile);
    }

    /// <summary>
    /// Uses the given transform as the bone without a name lookup. A null boneTrans makes _Attach
    /// return false.
    /// </summary>
    public bool Attach(bool getProjectile, UnityEngine.Transform boneTrans) {
        if (_transform == null) {
            Initialize(getProjectile);
        }
        if (Target == null || _transform == null || _transform.parent != null || transforms == null || transformNames == null) {
            return false;
        }
        Bone = boneTrans;
        return _Attach(getProjectile);
    }

    public bool _Attach(bool getProjectile) {
        if (Bone != null) {
            if (getProjectile && projectileComponent == null) {
                projectileComponent = GetComponent<ProjectileComponent>();
            }
            // With a ProjectileComponent the object is not parented, so it does not follow the
            // bone afterwards.
            if (projectileComponent == null) {
                _transform.parent = Bone;
            }
            _transform.localPosition = Offset;
            _transform.localScale = UnityEngine.Vector3.one;
            _transform.rotation = Rotation;
            // Setting forward overrides the Rotation applied just before, so the object faces the
            // way Target faces.
            if (WorldSpace) {
                _transform.forward = Target.transform.forward;
            }
            // When reached through Attach the object has no parent, so localPosition is a world
            // position. With the bone at (1, 2, 0) and Offset (0, 1, 0), it ends at (1, 3, 0).
            if (projectileComponent != null) {
                _transform.localPosition = Bone.position + Offset;
            }
            return true;
        }
        return false;
    }

    public void ResetRotation() {
        transform.rotation = Rotation;
    }

    /// <summary>
    /// Returns the first transform, in cached order, whose lowercased name equals BoneName exactly,
    /// or null. A non-null pBoneName is first lowercased and stored in BoneName.
    /// </summary>
    private UnityEngine.Transform _FindBone(string pBoneName = null) {
        if (pBoneName != null) {
            BoneName = pBoneName.ToLower();
        }
        for (int i = 0; i < transformNames.Length; i++) {
            if (transformNames[i] == BoneName) {
                return transforms[i];
            }
        }
        return null;
    }
}
