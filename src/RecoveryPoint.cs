/*
 * Heals player-controlled characters of one camp who stand within a radius of this point at a
 * fixed interval. It raises HP and MP by set amounts and plays an effect on each character it
 * heals.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RecoveryPoint : MonoBehaviour {
    public Color color;
    public CampType camp;
    public float radius;
    public float perSecond;
    float time = 0f;
	
	// 恢复效果：
	public int HpRecovery = 0;
	public int MpRecovery = 0;
	
	public string HpRecoverySFXPath = "sfx_ID_magup";
	public string MpRecoverySFXPath = "sfx_ID_magup";

    void Update()
    {
        // Also runs in edit mode, but does nothing unless a main controller exists and the fight
        // is on.
        if (TELRIRELMainController.Instance == null) return;
        if (TELRIRELMainController.Instance.State != TELRIRELMainController.GameState.FIGHTING) return;

        // The timer follows game time speed, and subtracting perSecond keeps the remainder: with
        // perSecond 1, a time of 1.3 ticks once and carries 0.3, while a perSecond of 0 or less
        // ticks every frame.
        time += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
        if (time < perSecond) return;
        time -= perSecond;

        var chars = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(camp, true);
        for (int i=0; i<chars.Count; ++i)
        {
            var chr = chars[i];
            if (!chr.gameObject.activeSelf) continue;
            if (!chr.CanInterAct) continue;

            var pcCtrl = chr as PCController;
            if (pcCtrl == null) continue;

            if (Vector3.Distance(chr.Position, transform.position) > radius) continue;

			// HP is skipped when already at its maximum; any nonzero amount, a negative one
			// included, is applied.
			if(HpRecovery != 0 && chr.CharAttr.HP != chr.CharAttr.MaxHP)
			{
				chr.CharAttr.SetHP(chr.CharAttr.HP + HpRecovery);
                
                pcCtrl.CharAnimation.CreateCharacterPoolSFX(HpRecoverySFXPath, Game.ETransformType.Parent, AnimationHandler.ESFXType.Other);
			}
			
			if(MpRecovery != 0 &&  chr.CharAttr.MP != chr.CharAttr.MaxMP)
			{
				chr.CharAttr.MP += MpRecovery;

                pcCtrl.CharAnimation.CreateCharacterPoolSFX(MpRecoverySFXPath, Game.ETransformType.Parent, AnimationHandler.ESFXType.Other);
			}
		}
	}	
}
