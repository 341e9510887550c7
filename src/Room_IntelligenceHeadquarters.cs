/*
 * Runs an intelligence headquarters room that starts out as a placement preview, or silhouette,
 * and becomes a real room once pioneers are assigned. The name rolled for the preview is kept in
 * PlayerPrefs so the placed room reuses it, and the real room then deletes that key. Pioneer
 * changes drive EvaluateSquadLifecycle, which creates, updates or destroys the ExpeditionManager
 * squad bound to this room. While that squad is away, assigning is refused, removing squad members
 * is undone, and LockPioneer can darken and freeze members until UnlockPioneer restores them.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Room_IntelligenceHeadquarters : RoomBase
{
    /// <summary>
    /// Single shared PlayerPrefs key, so only one pending headquarters name is kept at a time.
    /// </summary>
    private const string NamePrefsKey = "HQ_Pending_Placement_Name";

    private static readonly string[] SovietNames = new string[]
    {
        "Восток", "Дружба", "Мир", "Заря", "Салют", "Прогресс", "Искра", "Спутник", "Знамя", "Победа"
    };

    /// <summary>
    /// Null until the room has pioneers. Every guard here treats null as "nothing away", so
    /// demolition and assignment are allowed.
    /// </summary>
    private ExpeditionSquad boundSquad = null;
    private RoomDemolishButton localDemolishButton;
    private RoomUpgradeButton localUpgradeButton;

    private string runtimeSovietName = string.Empty;

    public string DisplayName => $"Штаб разведки «{runtimeSovietName}»";

    /// <summary>
    /// Starts true. Start clears it if pioneers are already assigned, and the first
    /// OnPioneerEntered clears it otherwise.
    /// </summary>
    private bool isPreviewSilhouette = true;

    protected override void Start()
    {
        base.Start();

        localDemolishButton = GetComponentInChildren<RoomDemolishButton>(true);
        localUpgradeButton = GetComponentInChildren<RoomUpgradeButton>(true);

        // Adds a second click listener that gives the room's name back to ExpeditionManager's
        // pool. It runs alongside RoomDemolishButton's own handler.
        Button btn = localDemolishButton.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            ExpeditionManager.Instance.ReturnNameToPool(runtimeSovietName);
        });

        // A room that already has pioneers at Start is treated as real from the outset.
        if (assignedPioneers != null && assignedPioneers.Count > 0)
        {
            isPreviewSilhouette = false;
        }

        if (isPreviewSilhouette)
        {
            // A preview rolls a name only if none is stored, so an earlier preview's roll is
            // reused until a real room consumes it.
            bool hasStoredPersistence = PlayerPrefs.HasKey(NamePrefsKey) && !string.IsNullOrEmpty(PlayerPrefs.GetString(NamePrefsKey));

            if (!hasStoredPersistence)
            {
                string rolledName = ExpeditionManager.Instance != null ? ExpeditionManager.Instance.GetUniqueSovietName() : SovietNames[Random.Range(0, SovietNames.Length)];

                // Закрепляем имя в PlayerPrefs и ПИШЕМ НА ДИСК
                PlayerPrefs.SetString(NamePrefsKey, rolledName);
                PlayerPrefs.Save();
            }

            // The name is read back from PlayerPrefs even right after rolling it, so both branches
            // end with the stored value.
            runtimeSovietName = PlayerPrefs.GetString(NamePrefsKey);
        }
        else
        {
            InitializeRealRoomName();
        }

        if (!isPreviewSilhouette)
        {
            EvaluateSquadLifecycle();
        }
    }

    /// <summary>
    /// Turns a stored preview name into this room's permanent name and deletes the key. If no key
    /// exists and no name is set yet, it asks ExpeditionManager for one, with a fixed fallback.
    /// </summary>
    private void InitializeRealRoomName()
    {
        if (PlayerPrefs.HasKey(NamePrefsKey) && !string.IsNullOrEmpty(PlayerPrefs.GetString(NamePrefsKey)))
        {
            runtimeSovietName = PlayerPrefs.GetString(NamePrefsKey);

            // Уничтожаем ключ с жесткого диска
            PlayerPrefs.DeleteKey(NamePrefsKey);
            PlayerPrefs.Save();
        }
        else if (string.IsNullOrEmpty(runtimeSovietName))
        {
            // This branch is skipped when the room already has a name, so an existing name is
            // never replaced here.
            runtimeSovietName = ExpeditionManager.Instance != null ? ExpeditionManager.Instance.GetUniqueSovietName() : "Мир";
        }

        string finalComputedName = $"Штаб разведки «{runtimeSovietName}»";

        // Writes the full title into RoomBase's non-public instance field named displayName. If no
        // such field is found, the write is skipped without error.
        System.Reflection.FieldInfo field = typeof(RoomBase).GetField("displayName",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        if (field != null)
        {
            field.SetValue(this, finalComputedName);
        }
    }

    /// <summary>
    /// Builds rich-text tooltip content: title, occupancy, working status, and one line per active
    /// squad across all of ExpeditionManager, not only this room's squad.
    /// </summary>
    protected override string BuildRoomTooltipText()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"<b>{DisplayName}</b>");
        sb.AppendLine();

        sb.AppendLine($"Пионеры: <b>{CurrentOccupants} / {MaxCapacity}</b>");
        sb.AppendLine();

        string statusStr = IsCurrentlyWorking ? "<color=#6BCB77>Функционирует</color>" : "<color=#FF6B6B>Неактивен</color>";
        sb.AppendLine($"Статус: {statusStr}");
        sb.AppendLine();

        sb.AppendLine("<b>Мониторинг экспедиций:</b>");
        if (ExpeditionManager.Instance != null && ExpeditionManager.Instance.activeSquads != null && ExpeditionManager.Instance.activeSquads.Count > 0)
        {
            foreach (var squad in ExpeditionManager.Instance.activeSquads)
            {
                // Null squads, and squads with a null or empty pioneer list, are left out. If
                // every squad is filtered this way, the section stays empty instead of showing the
                // placeholder line.
                if (squad == null || squad.pioneersInSquad == null || squad.pioneersInSquad.Count <= 0)
                    continue;

                string locationName = squad.CurrentLocation != null ? squad.CurrentLocation.name : "Неизвестная зона";
                sb.AppendLine($"  - Отряд ({squad.pioneersInSquad.Count} пион.): <color=#FFD700>{squad.CurrentState}</color> -> {locationName}");
            }
        }
        else
        {
            sb.AppendLine("  <color=grey>[Нет активных экспедиций за пределами базы]</color>");
        }

        if (DayManager.Instance != null && DayManager.Instance.IsStormActive)
        {
            sb.AppendLine();
            sb.AppendLine("<color=#FF6B6B><b>! ВНИМАНИЕ: не работает в бурю.</b></color>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// True when there is no squad or it is idle at base. RoomDemolishButton uses this both to hide
    /// itself and to refuse clicks.
    /// </summary>
    public bool IsSquadSafeToDemolish()
    {
        return boundSquad == null || boundSquad.CurrentState == SquadState.IdleAtBase;
    }

    public void ForceRefreshRoomButtons()
    {
        if (localDemolishButton != null)
        {
            localDemolishButton.EvaluateVisibility();
        }

        if (localUpgradeButton != null)
        {
            localUpgradeButton.RefreshVisibility();
        }
    }

    protected override void OnPioneerEntered(PioneerBase pioneer)
    {
        base.OnPioneerEntered(pioneer);

        // The first pioneer to enter ends the preview state and fixes the name before the squad is
        // evaluated, because EvaluateSquadLifecycle does nothing while in preview.
        if (isPreviewSilhouette)
        {
            isPreviewSilhouette = false;
            InitializeRealRoomName();
        }

        EvaluateSquadLifecycle();
        ForceRefreshRoomButtons();
    }

    /// <summary>
    /// Unlocks the leaving pioneer first so it keeps no darkened sprites or stopped animator
    /// outside the room.
    /// </summary>
    protected override void OnPioneerLeft(PioneerBase pioneer)
    {
        base.OnPioneerLeft(pioneer);
        UnlockPioneer(pioneer);
        EvaluateSquadLifecycle();
        ForceRefreshRoomButtons();
    }

    /// <summary>
    /// Refuses any new assignment while the bound squad is in any state other than IdleAtBase.
    /// </summary>
    public override bool AssignPioneer(PioneerBase pioneer)
    {
        if (boundSquad != null && boundSquad.CurrentState != SquadState.IdleAtBase)
        {
            return false;
        }
        return base.AssignPioneer(pioneer);
    }

    /// <summary>
    /// While the squad is away, removing one of its pioneers is cancelled: the drag is ended, the
    /// pioneer is re-added if it is missing, and it is placed back in the room.
    /// </summary>
    public override void RemovePioneer(PioneerBase pioneer)
    {
        if (boundSquad != null && boundSquad.CurrentState != SquadState.IdleAtBase && boundSquad.pioneersInSquad.Contains(pioneer))
        {
            // A throwaway PointerEventData is built only so the pioneer's OnEndDrag can run,
            // ending the drag before it is put back.
            PointerEventData dummyData = new PointerEventData(EventSystem.current);
            pioneer.OnEndDrag(dummyData);

            if (!assignedPioneers.Contains(pioneer))
            {
                assignedPioneers.Add(pioneer);
                pioneer.SetCurrentRoom(this);
            }

            PlacePioneerInsideRoom(pioneer);
            return;
        }
        base.RemovePioneer(pioneer);
    }

    /// <summary>
    /// Does nothing while in preview or without ExpeditionManager. Otherwise it lazily creates a
    /// squad named after this room when pioneers are present, and destroys it when the room
    /// empties.
    /// </summary>
    private void EvaluateSquadLifecycle()
    {
        if (ExpeditionManager.Instance == null || isPreviewSilhouette) return;

        if (assignedPioneers.Count > 0)
        {
            if (boundSquad == null)
            {
                // Вызов фабрики ExpeditionManager с прокиданием закрепленного имени сквада
                boundSquad = ExpeditionManager.Instance.CreateSquadForHeadquarters(this, runtimeSovietName);
            }

            // The roster is synced only at base, so a squad that is away keeps its members even if
            // the room's list changes.
            if (boundSquad != null && boundSquad.CurrentState == SquadState.IdleAtBase)
            {
                boundSquad.UpdateCompositionFromHQ(assignedPioneers);
            }
        }
        else
        {
            if (boundSquad != null)
            {
                ExpeditionManager.Instance.RemoveAndDestroySquad(boundSquad);
                boundSquad = null;
            }
        }
    }

    /// <summary>
    /// Original colors of locked pioneers, stored per renderer so UnlockPioneer can restore them
    /// exactly.
    /// </summary>
    private Dictionary<PioneerBase, SavedPioneerColors> pioneerColorCache = new Dictionary<PioneerBase, SavedPioneerColors>();
    private HashSet<PioneerBase> lockedPioneers = new HashSet<PioneerBase>();

    private struct SavedPioneerColors
    {
        public Dictionary<SpriteRenderer, Color> OriginalSpriteColors;
    }

    /// <summary>
    /// Only pioneers assigned here and not already locked are affected, so a repeat call cannot
    /// overwrite the saved colors with darkened ones.
    /// </summary>
    public void LockPioneer(PioneerBase pioneer)
    {
        if (pioneer == null) return;
        if (assignedPioneers.Contains(pioneer) && !lockedPioneers.Contains(pioneer))
        {
            lockedPioneers.Add(pioneer);
            pioneer.Anim.enabled = false;


            SavedPioneerColors savedColors = new SavedPioneerColors
            {
                OriginalSpriteColors = new Dictionary<SpriteRenderer, Color>()
            };

            SpriteRenderer[] allSprites = pioneer.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var sr in allSprites)
            {
                if (sr == null) continue;
                // Each RGB channel is scaled to 30% and alpha is kept. For example, (1, 0.5, 0.2,
                // 1) becomes (0.3, 0.15, 0.06, 1).
                savedColors.OriginalSpriteColors[sr] = sr.color;

                // Применяем затемнение структурных спрайтов через стандартные цвета
                sr.color = new Color(sr.color.r * 0.3f, sr.color.g * 0.3f, sr.color.b * 0.3f, sr.color.a);
            }

            pioneerColorCache[pioneer] = savedColors;
        }
    }

    /// <summary>
    /// Does nothing for pioneers that are not locked. It re-enables the animator and puts back the
    /// saved colors.
    /// </summary>
    public void UnlockPioneer(PioneerBase pioneer)
    {
        if (pioneer == null) return;
        if (lockedPioneers.Contains(pioneer))
        {
            lockedPioneers.Remove(pioneer);
            pioneer.Anim.enabled = true;

            if (pioneerColorCache.TryGetValue(pioneer, out SavedPioneerColors savedColors))
            {
                foreach (var kvp in savedColors.OriginalSpriteColors)
                {
                    if (kvp.Key != null) kvp.Key.color = kvp.Value;
                }
                pioneerColorCache.Remove(pioneer);
            }
            else
            {
                // With no saved colors, every child sprite is set to plain white instead.
                SpriteRenderer[] childRenders = pioneer.GetComponentsInChildren<SpriteRenderer>(true);
                foreach (var sr in childRenders)
                {
                    if (sr != null) sr.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Returns a new list, so callers can change it without altering assignedPioneers.
    /// </summary>
    public List<PioneerBase> GetAvailablePioneersForExpedition()
    {
        return new List<PioneerBase>(assignedPioneers);
    }

    /// <summary>
    /// A real room destroys its squad. A preview that is destroyed deletes the pending name key so
    /// the next preview rolls a new one. Both steps are skipped if ExpeditionManager is gone.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ExpeditionManager.Instance != null)
        {
            if (!isPreviewSilhouette)
            {
                if (boundSquad != null)
                {
                    ExpeditionManager.Instance.RemoveAndDestroySquad(boundSquad);
                    boundSquad = null;
                }
            }
            else
            {
                // Checked with HasKey only, so a stored empty string is removed as well.
                if (PlayerPrefs.HasKey(NamePrefsKey))
                {
                    PlayerPrefs.DeleteKey(NamePrefsKey);
                    PlayerPrefs.Save();
                }
            }
        }
        pioneerColorCache.Clear();
    }

    protected void RecalculateProductionSpeed()
    {
    }

    /// <summary>
    /// Sets capacity directly and pushes the current roster to the squad whatever its state, unlike
    /// EvaluateSquadLifecycle, which syncs only at base. It then refreshes both local buttons.
    /// </summary>
    public void ApplyPendingUpgradeStats(int upgradedCapacity)
    {
        maxCapacity = upgradedCapacity;
        if (boundSquad != null)
        {
            boundSquad.UpdateCompositionFromHQ(assignedPioneers);
        }
        ForceRefreshRoomButtons();
    }

    public bool IsPioneerLockedInExpedition(PioneerBase pioneer)
    {
        return lockedPioneers.Contains(pioneer);
    }
}
