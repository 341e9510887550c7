/*
 * Demolition button placed under a room. Awake finds the owning RoomBase. Visibility is checked
 * again on each enable and whenever EvaluateVisibility is called from outside. A click passes the
 * room to GridPlacementManager only if the headquarters squad rule allows it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class RoomDemolishButton : MonoBehaviour
{
    private RoomBase targetRoom;
    private Button button;
    private Image buttonImage;

    private void Awake()
    {
        button = GetComponent<Button>();
        buttonImage = GetComponent<Image>();
        targetRoom = GetComponentInParent<RoomBase>();

        if (button != null)
        {
            button.onClick.AddListener(OnDemolishClicked);
        }
    }

    /// <summary>
    /// Runs on each re-enable, so the button shows the current squad state whenever its panel
    /// reappears.
    /// </summary>
    private void OnEnable()
    {
        EvaluateVisibility();
    }

    public void EvaluateVisibility()
    {
        if (targetRoom == null) return;

        // Only intelligence headquarters can block demolition. Every other room type falls through
        // and stays enabled.
        if (targetRoom is Room_IntelligenceHeadquarters hq)
        {
            if (!hq.IsSquadSafeToDemolish())
            {
                SetElementsActive(false);
                return;
            }
        }

        SetElementsActive(true);
    }

    /// <summary>
    /// Hides the button's image and children and turns off interactable, but leaves this GameObject
    /// active. Later EvaluateVisibility calls can therefore still turn it back on.
    /// </summary>
    private void SetElementsActive(bool active)
    {
        if (button != null) button.interactable = active;
        if (buttonImage != null) buttonImage.enabled = active;

        // Every direct child is toggled, so labels and icons appear and disappear together with
        // the button image.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        }
    }

    private void OnDemolishClicked()
    {
        if (targetRoom == null || GridPlacementManager.Instance == null) return;

        if (targetRoom is Room_IntelligenceHeadquarters hq)
        {
            // Checked again at click time because the squad may have left the base after the last
            // visibility check.
            if (!hq.IsSquadSafeToDemolish()) return;
        }

        if (GameManager.Instance != null)
        {
            // Grid-change listeners are told before the sound plays and before DemolishRoom runs.
            GameManager.Instance.NotifyGridChanged();
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayBuild_Demolish();
        }

        GridPlacementManager.Instance.DemolishRoom(targetRoom);
    }
}
