/*
 * Picks a path tile's model and rotation from which of its four grid neighbours, pathNodeSize
 * units away on x or y, are also paths, and tells those neighbours to re-evaluate their own shape.
 * JustCreated runs UpdateModel(true), which shapes this tile and sends "Check" to each
 * neighbouring path. Check waits one frame through CheckCR and then runs UpdateModel(false), so
 * neighbours reshape without notifying anyone further. LayoutDestroyObject cancels pending checks
 * and asks the four neighbours to re-check. Positions and decorations come from LayoutScript.Ref
 * and MainControlScript.Instance.decorations, and ContainsPath trims each query result so that
 * decs[0] is the path found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathScript : MonoBehaviour
{
    /// <summary>
    /// Grid step between adjacent path tiles; each neighbour lookup offsets x or y by exactly this
    /// amount.
    /// </summary>
    public const int pathNodeSize = 3;

    bool debugPathing = true;


    void Start()
    {

    }

    public void LayoutDestroyObject()
    {
        // Cancels any pending CheckCR so this object does not run UpdateModel while it is being
        // removed.
        StopAllCoroutines();

        if (debugPathing)
            Debug.Log("LayoutDestroyObject");
        // Without a decoration there is no position to search around, so no neighbour is notified.
        Decoration pthisDec = LayoutScript.Ref.getDecoration(gameObject);
        if (pthisDec == null)
            return;

        List<Decoration> decs = new List<Decoration>();

        // ContainsPath trims decs to the matching path, so decs[0] is the neighbouring path and
        // not some other decoration at that spot.
        if (LayoutScript.Ref.getDecorationsAtPos(pthisDec.pos.x + pathNodeSize, pthisDec.pos.y, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                decs[0].sceneObject.SendMessage("Check");
            }
        }
        // Empties the list before the next side is queried, so a result from this side is not read
        // again.
        decs.Clear();

        if (LayoutScript.Ref.getDecorationsAtPos(pthisDec.pos.x - pathNodeSize, pthisDec.pos.y, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                decs[0].sceneObject.SendMessage("Check");
            }
        }
        decs.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(pthisDec.pos.x, pthisDec.pos.y + pathNodeSize, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                decs[0].sceneObject.SendMessage("Check");
            }
        }
        decs.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(pthisDec.pos.x, pthisDec.pos.y - pathNodeSize, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                decs[0].sceneObject.SendMessage("Check");
            }
        }
    }
    /// <summary>
    /// Builds a 4-bit mask of path neighbours (1 = +x, 2 = -x, 4 = +y, 8 = -y), maps it to a model
    /// index and a quarter-turn count, then applies both to this decoration and its transform. When
    /// updateOthers is true, each neighbouring path found is also sent "Check".
    /// </summary>
    private void UpdateModel(bool updateOthers)
    {

        Decoration thisDec = LayoutScript.Ref.getDecoration(gameObject);
        List<Decoration> decs = new List<Decoration>();
        int connectedPaths = 0;

        if (thisDec == null) //our dec does not exist yet, just wait for it to connect
        {
            if (debugPathing)
                Debug.Log("dec does not exist for object " + gameObject.GetInstanceID(), this);
            return;
        }

        if (LayoutScript.Ref.getDecorationsAtPos(thisDec.pos.x + pathNodeSize, thisDec.pos.y, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                // Only the JustCreated call passes true; the neighbours' deferred updates pass
                // false, so the notifications stop after one step and do not bounce back and
                // forth.
                if (updateOthers)
                    decs[0].sceneObject.SendMessage("Check");
                connectedPaths |= 1;
            }
        }
        decs.Clear();

        if (LayoutScript.Ref.getDecorationsAtPos(thisDec.pos.x - pathNodeSize, thisDec.pos.y, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                if (updateOthers)
                    decs[0].sceneObject.SendMessage("Check");
                connectedPaths |= 2;
            }
        }
        decs.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(thisDec.pos.x, thisDec.pos.y + pathNodeSize, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                if (updateOthers)
                    decs[0].sceneObject.SendMessage("Check");
                connectedPaths |= 4;
            }
        }
        decs.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(thisDec.pos.x, thisDec.pos.y - pathNodeSize, MainControlScript.Instance.decorations, decs))
        {
            if (ContainsPath(decs))
            {
                if (updateOthers)
                    decs[0].sceneObject.SendMessage("Check");
                connectedPaths |= 8;
            }
        }
        decs.Clear();


        // Snaps this position to the pathNodeSize grid and checks whether more than one Path
        // decoration sits there. ContainsPath runs last in the condition, after the count, and
        // trims decs to the first path found, which is the one destroyed.
        if (LayoutScript.Ref.getDecorationsAtPos(GameUtil.RoundToNearestInterval(thisDec.pos.x, pathNodeSize), GameUtil.RoundToNearestInterval(thisDec.pos.y, pathNodeSize), MainControlScript.Instance.decorations, decs) &&
        decs.FindAll(d => d.toolData.type == DecorationInfo.DecorationType.Path).Count > 1 && ContainsPath(decs))
        {


            if (debugPathing)
                Debug.LogError("Overlapping paths, deleting one ", decs[0].sceneObject);
            LayoutScript.Ref.destroyDecoration(decs[0]);



        }

        int pathType = 0;
        int pathRot = 0;


        // The model index follows the shape of the mask: 0 neighbours gives 0, 1 neighbour gives
        // 1, two opposite neighbours give 2, two adjacent neighbours give 3, three give 4 and four
        // give 5. For example, paths above (4) and to the right (1) make 5, which selects model 3
        // with rotation 1.
        switch (connectedPaths)
        {
            case 0:
                if (debugPathing)
                    Debug.Log("no connecting paths");


                pathType = 0;
                pathRot = 0;

                break;
            case 1:
                if (debugPathing)
                    Debug.Log("path to the right");
                pathType = 1;
                pathRot = 1;

                break;
            case 2:
                if (debugPathing)
                    Debug.Log("path to the left");
                pathType = 1;
                pathRot = 3;
                break;
            case 4:
                if (debugPathing)
                    Debug.Log("path above");
                pathType = 1;
                pathRot = 0;
                break;
            case 8:
                if (debugPathing)
                    Debug.Log("path below");
                pathType = 1;
                pathRot = 2;



                break;
            case 3:
                if (debugPathing)
                    Debug.Log("paths right and left");
                pathType = 2;
                pathRot = 1;
                break;
            case 12:

                if (debugPathing)
                    Debug.Log("paths above and below");
                pathType = 2;
                pathRot = 0;

                break;
            case 6:
                if (debugPathing)
                    Debug.Log("paths above and left");
                pathType = 3;
                pathRot = 0;
                break;
            case 5:
                if (debugPathing)
                    Debug.Log("paths above and right");
                pathType = 3;
                pathRot = 1;
                break;
            case 9:
                if (debugPathing)
                    Debug.Log("paths below and right");
                pathType = 3;
                pathRot = 2;
                break;
            case 10:
                if (debugPathing)
                    Debug.Log("paths below and left");
                pathType = 3;
                pathRot = 3;
                break;
            case 7:
                if (debugPathing)
                    Debug.Log("paths above, left and right");
                pathType = 4;
                pathRot = 0;
                break;
            case 13:
                if (debugPathing)
                    Debug.Log("paths above, below and right");
                pathType = 4;
                pathRot = 1;
                break;
            case 11:
                if (debugPathing)
                    Debug.Log("paths below, left and right");
                pathType = 4;
                pathRot = 2;
                break;
            case 14:
                if (debugPathing)
                    Debug.Log("paths above, below and left");
                pathType = 4;
                pathRot = 3;
                break;
            // 15 falls through into default. The mask can only hold values from 0 to 15, so in
            // practice only 15 reaches this branch.
            case 15:

            default:
                if (debugPathing)
                    Debug.Log("paths every which way");
                pathType = 5;
                pathRot = 0;

                break;
        }

        // pathRot counts quarter turns around Y, so a rotation of 3 gives 270 degrees.
        transform.localRotation = Quaternion.Euler(0f, 90f * pathRot, 0f);





        thisDec.rot = pathRot;
        // Respawns the decoration only when the model index changes; a change of rotation alone is
        // applied through the transform and moveObject.
        if (thisDec.modelIndex != pathType)
        {
            thisDec.modelIndex = pathType;
            LayoutScript.Ref.SpawnDecoration(thisDec);
        }
        // Runs on every update. One placement with four neighbouring paths therefore saves five
        // times: once for the new tile and once for each neighbour's deferred check.
        MainControlScript.Save();
        LayoutScript.Ref.moveObject(thisDec);
    }

    /// <summary>
    /// Returns true if any entry is a Path, and in that case replaces the list's contents with that
    /// first path so callers can use decs[0]. On false the list is left as it was. The list is
    /// changed only just before returning, so the foreach never continues over a modified list.
    /// </summary>
    bool ContainsPath(List<Decoration> decs)
    {
        foreach (Decoration dec in decs)
        {
            if (dec.toolData.type == DecorationInfo.DecorationType.Path)
            {
                decs.Clear();
                decs.Add(dec);
                return true;
            }
        }
        return false;
    }



    public void Check()
    {

        StartCoroutine("CheckCR");

    }

    public IEnumerator CheckCR()
    {
        // Defers the update by one frame, so it runs after the sender's UpdateModel has finished.
        yield return 0;
        UpdateModel(false);
    }

    /// <summary>
    /// Entry point for a newly placed path: shapes this tile and tells existing neighbouring paths
    /// to re-check.
    /// </summary>
    public void JustCreated()
    {
        UpdateModel(true);
    }
}
