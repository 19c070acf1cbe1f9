/*
 * Shows or hides a settings panel on each button click and tints this object's image while the
 * pointer is over it. Start runs OnClick once before wiring it to the Button, so the panel's
 * starting alpha is flipped at launch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ConfigScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public CanvasGroup configPanel;

    private Color originColor;


    public Image image
    {
        get
        {
            return GetComponent<Image>();
        }
    }

    void Start()
    {
        OnClick();

        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() => { OnClick(); });
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        originColor = image.color;
        image.color = new Color(174f / 255f, 44F / 255f, 41F / 255f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.color = originColor;
    }

    public void OnClick()
    {
        // Alpha alternates between 0 and 1: (0 + 1) % 2 = 1 and (1 + 1) % 2 = 0.
        configPanel.alpha =(configPanel.alpha + 1) %2;
        // A hidden panel lets clicks pass, so its controls can't be used unseen.
        configPanel.blocksRaycasts = configPanel.alpha > 0;
    }
}
