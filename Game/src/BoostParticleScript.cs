/*
 * Flies a boost pickup from where it started to the matching boost slot on the hunt UI over one
 * second, following the slot if it moves. On arrival it shakes that slot's GUI, adds one boost
 * through BoostMangerScript.m.AddBoost and destroys itself. Nothing moves until StartMovement sets
 * the type.
 */
using UnityEngine;

public class BoostParticleScript : MonoBehaviour {
    [HideInInspector]
    public DuckBoostFXType BoostType;

    bool Moving = false;
    Vector3 Target;
    Vector3 StartPos;
    float LerpTimer = 0;
    void Start () {
        StartPos = transform.position;
    }

    void Update () {
        if (Moving) {
            UpdateTarget();
            LerpTimer += Time.deltaTime;
            // Clamping lets the lerp land exactly on the target and lets the == 1 test fire:
            // frames of 0.3 s give 0.3, 0.6, 0.9, then 1.2 clamped to 1.
            if (LerpTimer > 1) {
                LerpTimer = 1;
            }
            transform.position = Vector3.Lerp(StartPos, Target, LerpTimer);
            if (LerpTimer == 1) {
                switch (BoostType) {
                    case DuckBoostFXType.ChainLightning: HuntController.m.ChainLightningGUIShakeScript.Shake(); break;

                    case DuckBoostFXType.Explosion: HuntController.m.ExplosionGUIShakeScript.Shake(); break;

                    case DuckBoostFXType.FreezeTime: HuntController.m.FreezeTimeGUIShakeScript.Shake(); break;

                    case DuckBoostFXType.IceShot: HuntController.m.IceShotGUIShakeScript.Shake(); break;

                }
                Moving = false;
                BoostMangerScript.m.AddBoost(BoostType);

                Destroy(gameObject);
            }
        }
    }

    public void StartMovement(DuckBoostFXType passed) {
        BoostType = passed;
        Moving = true;
    }

    /// <summary>
    /// Only four types have a slot; for any other type, Target keeps its last value.
    /// </summary>
    void UpdateTarget() {
        switch (BoostType) {

            case DuckBoostFXType.ChainLightning: Target = HuntController.m.ChainLightningBoostTrans.position; break;

            case DuckBoostFXType.Explosion: Target = HuntController.m.ExplosionBoostTrans.position; break;
                
            case DuckBoostFXType.FreezeTime: Target = HuntController.m.FreezeTimeBoostTrans.position; break;
                
            case DuckBoostFXType.IceShot: Target = HuntController.m.IceShotBoostTrans.position; break;

        }
    }
}
