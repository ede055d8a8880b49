/*
 * Highlights a UI element and shows a translated tooltip while the pointer rests on it with no
 * mouse button held. On enter, the tooltip is placed near the cursor and kept on screen. Each
 * physics step, the highlight alpha then ramps from 0 to 64 over half a second, and after that the
 * tooltip text appears. Pressing any button or leaving the element clears the highlight and the
 * tooltip.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class highlightandtooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    [TextArea(3, 10)]
    public string tooltip;
    public Image highlight;
    public Text tooltiptext;

    bool over = false;
    /// <summary>
    /// TickCount in milliseconds, taken when hovering began.
    /// </summary>
    int overtime;
    bool oversinceawhile = false;

    void Start()
    {
        if (tooltiptext) tooltiptext.enabled = false;
    }

    private void FixedUpdate()
    {
        if (over)
        {
            // Pressing any button while hovering cancels the hover until the pointer enters again.
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
            {
                oversinceawhile = false;
                over = false;
                highlight.color = new Color32(0, 0, 0, 0);
                if (tooltiptext)
                {
                    tooltiptext.text = "";
                    tooltiptext.enabled = false;
                }

            }
        }

        if (over && !oversinceawhile)
        {
            // Elapsed seconds. At 0.25 seconds, the alpha below is 0.25*2*64 = 32.
            float tick = System.Environment.TickCount - overtime;
            tick = tick / 1000f;

            if (tick >= 0.5f)
            {
                oversinceawhile = true;
                highlight.color = new Color32(14, 255, 185, 64);
                tooltiptext.enabled = true;

                tooltiptext.text = language.gettranslation(tooltip);
            }
            else
            {
                tick = tick * 2f * 64f;
                highlight.color = new Color32(14, 255, 185, (byte)tick);
            }
        }


    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Without a tooltip text, hovering never starts, so the highlight stays unchanged.
        if (!tooltiptext) return;
        if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
        {
            Vector3 pos = Input.mousePosition;
            RectTransform r = tooltiptext.GetComponent<RectTransform>();
            // Offset 100 pixels right of and below the cursor. It is then clamped to stay at least
            // half the rect size from each screen edge.
            float xpos = pos.x + 100;
            float ypos = pos.y - 100;
            if (xpos < (r.rect.width) / 2) xpos = (r.rect.width) / 2;
            if (ypos < (r.rect.height) / 2) ypos = (r.rect.height) / 2;

            if (xpos > Screen.width - r.rect.width / 2) { xpos = Screen.width - r.rect.width / 2; }
            if (ypos > Screen.height - r.rect.height / 2) { ypos = Screen.height - r.rect.height / 2; }
            // With a height of 60 and a cursor y of 120, ypos becomes 20, is clamped to 30, is
            // still under 60, and so is moved to 300.
            if (ypos < (r.rect.height))
            {
                ypos = (r.rect.height) * 5;
            }

            r.position = new Vector3(xpos, ypos);

            over = true;
            overtime = System.Environment.TickCount;
        }
    }

    //Do this when the mouse exits the GameObject this script is attached to
    public void OnPointerExit(PointerEventData eventData)
    {

        oversinceawhile = false;
        over = false;
        highlight.color = new Color32(0, 0, 0, 0);
        if (tooltiptext)
        {
            tooltiptext.text = "";
            tooltiptext.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
