/*
 * Waits for initialDelay to run out, then on each frame compares the chosen transform's local
 * scale, axis by axis, with the scale it had when checking began. While every axis is past its
 * target the time is added up, and any frame that falls short resets it.
 */
using UnityEngine;

/// <summary>
/// Destroys the game object once the checked transform has held the target scale for a minimum time.
/// </summary>
public class DestroyWhenScaled : MonoBehaviour
{
    /// <summary>
    /// Picks which transform's scale is watched; when the chosen one is null, such as the parent of
    /// a root object, this transform is used.
    /// </summary>
    public enum CheckTransformType
    {
        This,
        Parent,
        Root
    }

    public CheckTransformType checkTransform = CheckTransformType.This;
    /// <summary>
    /// Target ratio of current scale to start scale for each axis: below 1 means shrunk to at most
    /// that ratio, 1 or more means grown to at least it; for example, 0.5 on x is met once x is
    /// half its start scale or less.
    /// </summary>
    public float[] axisPercentScale = new float[] { 0.5f, 0.5f, 0.5f };
    public float minAmountTimeAtDestroyScale = 0.2f;
    public float initialDelay = 1f;

    /// <summary>
    /// startScale is recorded only when mTrans is first resolved, which happens after the delay and
    /// not at spawn.
    /// </summary>
    Vector3 startScale;
    Transform mTrans;
    float minScaleTimer;

    void Update()
    {
        if (initialDelay > 0f)
        {
            initialDelay -= Time.deltaTime;
            if (initialDelay > 0f)
            {
                return;
            }
        }

        if (mTrans == null)
        {
            switch (checkTransform)
            {
                case CheckTransformType.This:
                    mTrans = transform;
                    break;
                case CheckTransformType.Parent:
                    mTrans = transform.parent;
                    break;
                case CheckTransformType.Root:
                    mTrans = transform.root;
                    break;
                default:
                    break;
            }

            if (mTrans == null)
            {
                mTrans = transform;
            }
            startScale = mTrans.localScale;
        }

        float[] currentAxisScalePercent = new[] 
        {
            (mTrans.localScale.x /startScale.x), (mTrans.localScale.y /startScale.y), (mTrans.localScale.z /startScale.z)
        }; 

        bool atScale = true;
        for (int c=0;c<currentAxisScalePercent.Length;c++)
        {
            float currentPercent = currentAxisScalePercent[c];
            float targetPercent = axisPercentScale[c];
            if (targetPercent < 1f)
            {
                if (currentPercent > targetPercent)
                {
                    
                    atScale = false;
                    break;
                }
            }
            else
            {
                if (currentPercent < targetPercent)
                {
                    
                    atScale = false;
                    break;
                }
            }

        }

        if (atScale)
        {
            
            // Time adds up only across consecutive frames at scale; for example, 0.2 seconds takes
            // about 12 frames at 60 fps.
            if ((minScaleTimer += Time.deltaTime) >= minAmountTimeAtDestroyScale)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            minScaleTimer = 0f;
        }
    }
}
