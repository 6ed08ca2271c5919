/*
 * Drags a transform with a touch or mouse cursor. While the claimed cursor is moving, Update casts
 * rays from its last and current screen positions onto the collider's layer, and ScrollObj moves
 * objToScroll by the difference between the two hit points, limited to the enabled axes and
 * clamped to the min and max local bounds. The first index passed to OnCursorDown is held until
 * OnCursorUp or OnCursorExit reports the same index.
 */
using UnityEngine;

public class TouchScroll : MonoBehaviour
{
    //collider that will check input
    public Collider touchArea;
    public bool scrollHorizontal;
    public bool scrollVerticle = true;

    //pos
    public Vector2 min=new Vector2();
    public Vector2 max=new Vector2();
    public Transform objToScroll;
    public Camera rayCastCam;

    public float mouseScrollMultiplier=1;
    public float movementMultiplier=1;

    private int layerMask;
    private int cursorIndex = -1;
    /// <summary>
    /// Looked up on every access rather than cached, so Update always reads the cursor's current
    /// phase and positions.
    /// </summary>
    public Cursor cursor { get { Cursor c = null; INPUT.Cursors.TryGetValue(cursorIndex, out c); return c; } }

    void Awake()
    {
        if (touchArea == null)
        {
            touchArea = GetComponent<Collider>();
        }
        touchArea.gameObject.layer = LayerMask.NameToLayer("TouchScroll");
        // The mask holds only the collider's own layer, so both raycasts skip everything on other
        // layers.
        layerMask = 1 << touchArea.gameObject.layer;

        if (objToScroll == null)
        {
            // With no target assigned, an empty child at the local origin is created so ScrollObj
            // always has something to move.
            objToScroll = new GameObject(name + " : objToScroll").transform;
            objToScroll.parent = transform;
            objToScroll.transform.localPosition = Vector3.zero;
        }
    }

    public void Enable(bool enable)
    {
        // Turns off Update, the touch collider and the scrolled content together.
        enabled = touchArea.enabled = enable;
        objToScroll.gameObject.SetActive(enable);
    }

    void Update()
    {
        if (cursor != null && cursor.touch_phase == TouchPhase.Moved)
        {
            Camera cam = (rayCastCam == null) ? INPUT.touchCamera : rayCastCam;
            RaycastHit origin_hit, hit;

            // Screen pixels are divided by the screen size to give viewport coordinates, e.g.
            // (480, 320) on a 960x640 screen becomes (0.5, 0.5). Both rays must hit the mask
            // layer, but only the current one must hit touchArea itself.
            if (Physics.Raycast(
                cam.ViewportPointToRay(new Vector3(cursor.last_position.x / Screen.width, cursor.last_position.y / Screen.height, 0)),
                out origin_hit,
                Mathf.Infinity,
                layerMask) &&
                Physics.Raycast(
                cam.ViewportPointToRay(new Vector3(cursor.current_position.x / Screen.width, cursor.current_position.y / Screen.height, 0)),
                out hit,
                Mathf.Infinity,
                layerMask) &&
                hit.collider == touchArea)
            {
                ScrollObj(origin_hit.point - hit.point);
            }
        }
    }

    private void ScrollObj(Vector3 scroll)
    {
        if (scroll != Vector3.zero)
        {
            scroll.z = 0;
            if (!scrollHorizontal)
            {
                scroll.x = 0;
            }
            if (!scrollVerticle)
            {
                scroll.y = 0;
            }
            scroll *= movementMultiplier;
            // Negating turns last-minus-current into current-minus-last, so the content follows
            // the finger: a drag from world x 2 to x 3 gives -1, then +1 times movementMultiplier.
            scroll.x = -scroll.x;
            scroll.y = -scroll.y;

            objToScroll.Translate(scroll);
            Vector3 pos = objToScroll.localPosition;
            if (scrollHorizontal)
            {
                // Clamping only the enabled axes assumes min is not greater than max on each.
                pos.x = Mathf.Clamp(pos.x, min.x, max.x);
            }
            if (scrollVerticle)
            {
                pos.y = Mathf.Clamp(pos.y, min.y, max.y);
            }
            if (pos != objToScroll.localPosition)
            {
                objToScroll.localPosition = pos;
            }
        }
    }

    public void OnCursorDown(int cursor_index)
    {
        // Only one cursor scrolls at a time, and later touches are ignored until it is released.
        if (cursorIndex != -1)
        {
            return;
        }
        cursorIndex = cursor_index;
    }

    public void OnCursorUp(int cursor_index)
    {
        if (cursor_index != cursorIndex)
        {
            return;
        }
        cursorIndex = -1;
    }

    public void OnCursorExit(int cursor_index)
    {
        if (cursor_index != cursorIndex)
        {
            return;
        }
        cursorIndex = -1;
    }
}
