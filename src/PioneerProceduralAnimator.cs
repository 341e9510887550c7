/*
 * Poses a settler's bones every frame with sine-driven motion chosen by the role that its current
 * room requires. Awake caches the PioneerBase on the same object and fills any bone left empty in
 * the inspector by searching children by name; the torso prefers the pioneer's torso rigidbody
 * transform. LateUpdate skips settlers being dragged or outside a room, scales Time.time by
 * animationSpeed and passes it to the role dispatcher. Each role method writes z-rotations and the
 * torso's local position directly, and any other role hands the bones back to PioneerBase to
 * reset.
 */
using System.Linq;
using UnityEngine;

public class PioneerProceduralAnimator : MonoBehaviour
{
    [Header("Общие настройки")]
    [SerializeField] private float animationSpeed = 5f;

    [Header("Настройки Майнера (Шахта)")]
    [SerializeField] private float minerRightUpper = -85f;
    [SerializeField] private float minerLeftUpper = 85f;
    [SerializeField] private float minerRightFore = -15f;
    [SerializeField] private float minerLeftFore = 15f;
    [SerializeField] private float minerArmAmplitude = 10f;
    [SerializeField] private float minerForeAmplitude = 12f;

    [Header("Настройки Электрика (Электростанция)")]
    [SerializeField] private float elecRightUpper = -80f;
    [SerializeField] private float elecLeftUpper = 80f;
    [SerializeField] private float elecRightFore = -25f;
    [SerializeField] private float elecLeftFore = 25f;
    [SerializeField] private float elecArmAmplitude = 2f;
    [SerializeField] private float elecForeAmplitude = 5f;

    [Header("Настройки Агронома (Ферма)")]
    [SerializeField] private float agroRightUpper = -88f;
    [SerializeField] private float agroLeftUpper = 88f;
    [SerializeField] private float agroRightFore = -10f;
    [SerializeField] private float agroLeftFore = 10f;
    [SerializeField] private float agroArmAmplitude = 5f;
    [SerializeField] private float agroForeAmplitude = 4f;

    [Header("Настройки Разведчика (Штаб)")]
    [SerializeField] private float scoutRightUpper = -75f;
    [SerializeField] private float scoutLeftUpper = 75f;
    [SerializeField] private float scoutRightFore = -30f;
    [SerializeField] private float scoutLeftFore = 30f;
    [SerializeField] private float scoutArmAmplitude = 1.5f;
    [SerializeField] private float scoutForeAmplitude = 3f;

    /// <summary>
    /// Set in Awake from the same GameObject; LateUpdate, the torso lookup and the default reset
    /// all go through it.
    /// </summary>
    private PioneerBase pioneer;

    [Header("Ссылки на кости")]
    [SerializeField]
    private Transform leftUpperArm, leftForearm, rightUpperArm, rightForearm;

    [SerializeField]
    private Transform leftThigh, leftCalf, rightThigh, rightCalf, head, torso;

    private void Awake()
    {
        // Берем ссылку на главный компонент поселенца (на том же объекте)
        pioneer = GetComponent<PioneerBase>();

        // Ищем кости по имени, только если ссылки не заданы в инспекторе
        if (leftUpperArm == null) leftUpperArm = FindBoneWithName("left_upperarm");
        if (leftForearm == null) leftForearm = FindBoneWithName("left_forearm");
        if (rightUpperArm == null) rightUpperArm = FindBoneWithName("right_upperarm");
        if (rightForearm == null) rightForearm = FindBoneWithName("right_forearm");
        if (leftThigh == null) leftThigh = FindBoneWithName("left_thigh");
        if (leftCalf == null) leftCalf = FindBoneWithName("left_calf");
        if (rightThigh == null) rightThigh = FindBoneWithName("right_thigh");
        if (rightCalf == null) rightCalf = FindBoneWithName("right_calf");
        if (head == null) head = FindBoneWithName("head");
        if (torso == null)
            torso = pioneer.torsoRigidbody != null ? pioneer.torsoRigidbody.transform : FindBoneWithName("torso");
    }

    /// <summary>
    /// LateUpdate runs after every Update call in the frame, so these poses overwrite bone values
    /// set earlier in that frame.
    /// </summary>
    private void LateUpdate()
    {
        // Если компонента поселенца нет, его тащит игрок мышкой, или он не в комнате — выходим.
        if (pioneer == null || pioneer.IsDragging || pioneer.CurrentRoom == null)
        {
            return;
        }

        PioneerRole requiredRole = pioneer.CurrentRoom.RequiredRole;
        // With animationSpeed 5 at Time.time 2 s, time is 10 and the miner evaluates sin(15).
        float time = Time.time * animationSpeed;

        AnimateByRequiredRole(requiredRole, time);
    }

    /// <summary>
    /// Выбирает анимацию по роли, требуемой комнатой.
    /// Вызывает соответствующий метод в зависимости от типа требуемой роли.
    /// </summary>
    private void AnimateByRequiredRole(PioneerRole role, float time)
    {
        switch (role)
        {
            case PioneerRole.Miner:
                AnimateMiner(time);
                break;
            case PioneerRole.Electrician:
                AnimateElectrician(time);
                break;
            case PioneerRole.Agronomist:
                AnimateAgronomist(time);
                break;
            case PioneerRole.Scout:
                AnimateScout(time);
                break;
            default:
                // Any role without a pose method below lands here, and PioneerBase restores the
                // bones.
                pioneer.ResetBonesToInitialPositions();
                break;
        }
    }

    // ==========================================
    // МЕТОДЫ АНИМАЦИИ БАЗОВЫХ РОЛЕЙ
    // ==========================================

    private void AnimateMiner(float time)
    {
        // At 1.5 times time and animationSpeed 5 the swing runs at 7.5 rad/s, a cycle of about
        // 0.84 s.
        float swing = Mathf.Sin(time * 1.5f);

        // Clamp keeps only the negative half of the sine, so the torso dips up to 0.08 units on
        // the downswing and stays at rest height on the upswing; swing -0.5 gives -0.04.
        if (torso != null) torso.localPosition = new Vector3(0f, Mathf.Clamp(swing, -1f, 0f) * 0.08f, 0f);
        // Thigh and calf of each leg get opposite signs so the knee bends; at swing 1 the right
        // thigh is 12° and the right calf -16°, and the left leg takes the negatives.
        if (rightThigh != null) rightThigh.localRotation = Quaternion.Euler(0f, 0f, 8f + (swing * 4f));
        if (rightCalf != null) rightCalf.localRotation = Quaternion.Euler(0f, 0f, -10f - (swing * 6f));
        if (leftThigh != null) leftThigh.localRotation = Quaternion.Euler(0f, 0f, -8f - (swing * 4f));
        if (leftCalf != null) leftCalf.localRotation = Quaternion.Euler(0f, 0f, 10f + (swing * 6f));

        // The right side subtracts the swing and the left adds it, keeping the arms mirrored: at
        // swing 1 the upper arms are -95° and 95°, the forearms -27° and 27°.
        float targetRightUpper = minerRightUpper - (swing * minerArmAmplitude);
        float targetRightFore = minerRightFore - (swing * minerForeAmplitude);
        if (rightUpperArm != null) rightUpperArm.localRotation = Quaternion.Euler(0f, 0f, targetRightUpper);
        if (rightForearm != null) rightForearm.localRotation = Quaternion.Euler(0f, 0f, targetRightFore);

        float targetLeftUpper = minerLeftUpper + (swing * minerArmAmplitude);
        float targetLeftFore = minerLeftFore + (swing * minerForeAmplitude);
        if (leftUpperArm != null) leftUpperArm.localRotation = Quaternion.Euler(0f, 0f, targetLeftUpper);
        if (leftForearm != null) leftForearm.localRotation = Quaternion.Euler(0f, 0f, targetLeftFore);

        if (head != null) head.localRotation = Quaternion.Euler(0f, 0f, swing * 2f);
    }

    private void AnimateElectrician(float time)
    {
        // Upper arms follow this sine while the forearms use a cosine at 3 times time, so the two
        // segments drift in and out of phase.
        float slowTime = time * 2.5f;
        float mainSway = Mathf.Sin(slowTime);

        // Resets the torso offset that the miner or agronomist pose may have lowered; calves are
        // not written here and keep their last rotation.
        if (torso != null) torso.localPosition = Vector3.zero;
        if (rightThigh != null) rightThigh.localRotation = Quaternion.Euler(0f, 0f, 4f + Mathf.Sin(time * 0.5f) * 1f);
        if (leftThigh != null) leftThigh.localRotation = Quaternion.Euler(0f, 0f, -4f - Mathf.Sin(time * 0.5f) * 1f);

        float rightUpper = elecRightUpper - (mainSway * elecArmAmplitude);
        float rightFore = elecRightFore - (Mathf.Cos(time * 3f) * elecForeAmplitude);
        if (rightUpperArm != null) rightUpperArm.localRotation = Quaternion.Euler(0f, 0f, rightUpper);
        if (rightForearm != null) rightForearm.localRotation = Quaternion.Euler(0f, 0f, rightFore);

        float leftUpper = elecLeftUpper + (mainSway * elecArmAmplitude);
        float leftFore = elecLeftFore + (Mathf.Cos(time * 3f) * elecForeAmplitude);
        if (leftUpperArm != null) leftUpperArm.localRotation = Quaternion.Euler(0f, 0f, leftUpper);
        if (leftForearm != null) leftForearm.localRotation = Quaternion.Euler(0f, 0f, leftFore);

        // Head rests tilted at -3° and moves only ±1° on the slow half-speed sine the thighs also
        // use.
        if (head != null) head.localRotation = Quaternion.Euler(0f, 0f, -3f + (Mathf.Sin(time * 0.5f) * 1f));
    }

    private void AnimateAgronomist(float time)
    {
        float swing = Mathf.Sin(time * 0.8f);

        // (swing - 1) * 0.04 runs from -0.08 at swing -1 to 0 at swing 1, so the torso never rises
        // above its rest height.
        if (torso != null) torso.localPosition = new Vector3(0f, ((swing - 1f) * 0.04f), 0f);
        if (rightThigh != null) rightThigh.localRotation = Quaternion.Euler(0f, 0f, 6f + (swing * 3f));
        if (rightCalf != null) rightCalf.localRotation = Quaternion.Euler(0f, 0f, -8f - (swing * 4f));
        if (leftThigh != null) leftThigh.localRotation = Quaternion.Euler(0f, 0f, -6f - (swing * 3f));
        if (leftCalf != null) leftCalf.localRotation = Quaternion.Euler(0f, 0f, 8f + (swing * 4f));

        float rightUpper = agroRightUpper - (swing * agroArmAmplitude);
        // Forearms use cos of unscaled time, a different rate from the 0.8 swing, so their motion
        // does not stay locked to the upper arms.
        float rightFore = agroRightFore - (Mathf.Cos(time) * agroForeAmplitude);
        if (rightUpperArm != null) rightUpperArm.localRotation = Quaternion.Euler(0f, 0f, rightUpper);
        if (rightForearm != null) rightForearm.localRotation = Quaternion.Euler(0f, 0f, rightFore);

        float leftUpper = agroLeftUpper + (swing * agroArmAmplitude);
        float leftFore = agroLeftFore + (Mathf.Cos(time) * agroForeAmplitude);
        if (leftUpperArm != null) leftUpperArm.localRotation = Quaternion.Euler(0f, 0f, leftUpper);
        if (leftForearm != null) leftForearm.localRotation = Quaternion.Euler(0f, 0f, leftFore);

        if (head != null) head.localRotation = Quaternion.Euler(0f, 0f, (swing * 3f));
    }

    private void AnimateScout(float time)
    {
        // Forearms run at 1.2 times this rate, i.e. 2.16 times time, against 1.8 for the upper
        // arms.
        float scanSpeed = time * 1.8f;

        // Legs are not written in this pose, so thighs and calves keep whatever rotation they last
        // had.
        if (torso != null) torso.localPosition = Vector3.zero;

        float rightUpper = scoutRightUpper - (Mathf.Sin(scanSpeed) * scoutArmAmplitude);
        float rightFore = scoutRightFore - (Mathf.Cos(scanSpeed * 1.2f) * scoutForeAmplitude);
        if (rightUpperArm != null) rightUpperArm.localRotation = Quaternion.Euler(0f, 0f, rightUpper);
        if (rightForearm != null) rightForearm.localRotation = Quaternion.Euler(0f, 0f, rightFore);

        float leftUpper = scoutLeftUpper + (Mathf.Sin(scanSpeed) * scoutArmAmplitude);
        float leftFore = scoutLeftFore + (Mathf.Cos(scanSpeed * 1.2f) * scoutForeAmplitude);
        if (leftUpperArm != null) leftUpperArm.localRotation = Quaternion.Euler(0f, 0f, leftUpper);
        if (leftForearm != null) leftForearm.localRotation = Quaternion.Euler(0f, 0f, leftFore);

        if (head != null) head.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(time * 0.4f) * 1.5f);
    }

    /// <summary>
    /// Lowercases each object name and matches by substring, returning the first hit in
    /// GetComponentsInChildren order, which includes inactive children and this object; a name like
    /// Left_UpperArm_01 matches "left_upperarm". Returns null when nothing matches, which the
    /// animation methods tolerate through their per-bone null checks.
    /// </summary>
    private Transform FindBoneWithName(string searchName)
    {
        Transform[] allBones = GetComponentsInChildren<Transform>(true);
        foreach (Transform bone in allBones)
        {
            if (bone.gameObject.name.ToLower().Contains(searchName)) return bone;
        }

        return null;
    }
}
