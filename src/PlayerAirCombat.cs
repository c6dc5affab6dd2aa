/*
 * Runs a J-key combo while the player is off the ground, stepping through airCombos one move per
 * press. Each move sets an Animator trigger, damages PlayerHealth targets in a box in front of the
 * player, and freezes those that are airborne. The last move also knocks airborne targets back.
 * Landing or a pause longer than the next move's window sends the combo back to its first move.
 * isAirAttacking lasts for the clip's length and is read by the movement scripts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAirCombat : MonoBehaviour
{
    [Header("Air Combo Setup")]
    public List<AttackMove> airCombos = new List<AttackMove>();
    public LayerMask targetLayer;

    [Header("Air Attack Detection")]
    public float attackRange = 1.5f;
    public float attackWidth = 1f;
    public float attackHeight = 1.5f;

    [Header("Air Combat State")]
    public bool isAirAttacking = false;

    [SerializeField]
    private int currentAirComboIndex = 0;
    private float lastAirAttackTime;
    private float airAttackAnimationEndTime;
    private Animator anim;
    private Rigidbody rb;

    // ดึงมาจาก PlayerCombat
    private PlayerCombat groundCombat;

    void Start()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        groundCombat = GetComponent<PlayerCombat>();
    }

    void Update()
    {
        // เช็คว่าอนิเมชันจบหรือยัง (ถ้าจบแล้วให้ปลดล็อค isAirAttacking)
        if (isAirAttacking && Time.time >= airAttackAnimationEndTime)
        {
            isAirAttacking = false;
        }

        // ตรวจสอบ Input ระหว่าง Airborne (ใช้ปุ่มเดียวกับ Ground Combat)
        HandleAirComboInput();
    }

    /// <summary>
    /// The checks run in this order: landing resets the combo, then stun or an empty list blocks
    /// input, then the index is clamped and checked for timeout, and only then is J read.
    /// </summary>
    void HandleAirComboInput()
    {
        // ตรวจสอบว่าติดพื้นแล้วหรือยัง
        if (IsGrounded())
        {
            // ถ้าติดพื้นแล้ว reset combo
            if (currentAirComboIndex > 0)
            {
                // Landing clears a combo in progress, so the next jump starts again at the first
                // move.
                ResetAirCombo();
            }
            return;
        }

        // ตรวจสอบว่าโดน Stun หรือเปล่า
        PlayerHealth health = GetComponent<PlayerHealth>();
        if (health != null && health.isStunned)
        {
            return;
        }

        // ตรวจสอบว่า airCombos มีข้อมูล
        if (airCombos == null || airCombos.Count == 0)
        {
            return;
        }

        // ปรับ index ไม่ให้เกินขนาด
        if (currentAirComboIndex >= airCombos.Count)
        {
            currentAirComboIndex = 0;
        }

        // ตรวจสอบว่าหมดเวลา combo ว่ารึป่าว
        float timeToReset = airCombos[currentAirComboIndex].timeToReset;
        // The timeout uses the window of the move about to be played. After the first move the
        // index is 1, so with a timeToReset of 0.8 a press more than 0.8 s later starts over. The
        // index > 0 test means the first move never times out.
        if (Time.time - lastAirAttackTime > timeToReset && currentAirComboIndex > 0)
        {
            ResetAirCombo();
        }

        // รับปุ่มโจมตี (ปุ่ม J เป็นปุ่มตี)
        if (Keyboard.current != null && Keyboard.current.jKey.wasPressedThisFrame)
        {
            PerformAirAttack();
        }
    }

    void PerformAirAttack()
    {
        // The method plays the current move, hits targets, applies the finisher on the last move,
        // and then advances the index.
        AttackMove currentAirMove = airCombos[currentAirComboIndex];

        // ตรวจสอบว่า Animation Clip ไม่ null
        if (currentAirMove.animationClip == null)
        {
            Debug.LogWarning($"{gameObject.name} Air Combo Index {currentAirComboIndex} ไม่มี Animation Clip!");
            // Returning before the time and index update means every press stays on this move
            // until a reset.
            return;
        }

        lastAirAttackTime = Time.time;
        isAirAttacking = true;

        // เล่น Animation
        if (anim != null)
        {
            // Trigger names are 1-based: index 0 fires AirAttack1 and index 2 fires AirAttack3.
            string airAnimTrigger = $"AirAttack{currentAirComboIndex + 1}";

            // Both branches set the end time from the clip length, so isAirAttacking lasts even
            // when the trigger is missing. Without an Animator, the end time keeps its earlier
            // value.
            if (HasParameter(anim, airAnimTrigger))
            {
                anim.SetTrigger(airAnimTrigger);
                Debug.Log($"Set Trigger: {airAnimTrigger}");
                airAttackAnimationEndTime = Time.time + currentAirMove.animationClip.length;
            }
            else
            {
                Debug.LogWarning($"Animator ไม่มี Trigger '{airAnimTrigger}'! กรุณาสร้างใน Animator Controller");
                airAttackAnimationEndTime = Time.time + currentAirMove.animationClip.length;
            }
        }

        Debug.Log($"Air Attack Hit[{currentAirComboIndex + 1}/{airCombos.Count}]: {currentAirMove.animationClip.name} (Dmg: {currentAirMove.damage})");

        // ตรวจสอบ Hit หลังจาก Animation Start
        DetectAirHit(currentAirMove.damage);

        // Debug สำหรับแสดงว่าท่านี้กำลังจะเป็นท่าสุดท้าย
        if (currentAirComboIndex == airCombos.Count - 1)
        {
            Debug.Log($"<color=red>[AIR COMBO FINISHER] {gameObject.name} ท่าสุดท้าย! กำลังจะ Knockback</color>");
            // This runs after DetectAirHit, so the last move first damages and freezes airborne
            // targets and then knocks them back. With 3 moves this happens on the third press;
            // with a single move, it happens on every press.
            ApplyAirFinisherKnockback();
        }

        // ไปท่าต่อไป
        currentAirComboIndex++;

        // เช็คว่าจบ Combo แล้วหรือไม่
        if (currentAirComboIndex >= airCombos.Count)
        {
            currentAirComboIndex = 0;
            Debug.Log($"<color=green>[AIR COMBO RESET] {gameObject.name} Air Combo จบแล้ว รีเซ็ตกลับไปท่าแรก</color>");
        }
    }

    void ApplyAirFinisherKnockback()
    {
        Debug.Log($"<color=orange>[ApplyAirFinisherKnockback] {gameObject.name} กำลังหาศัตรูเพื่อ knockback...</color>");

        // The finisher uses the same box as DetectAirHit but has no facing check, so every
        // airborne PlayerHealth in the box is knocked back, whether frozen or not.
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        // The box sits 0.5 above the pivot and is centred half the range ahead, so with an
        // attackRange of 1.5 it spans from the pivot to 1.5 units in front.
        Vector3 boxCenter = transform.position + Vector3.up * 0.5f + transform.forward * (attackRange * 0.5f);

        // OverlapBox takes half extents, hence boxSize * 0.5; passing transform.rotation turns the
        // box with the player's facing.
        Collider[] hitTargets = Physics.OverlapBox(boxCenter, boxSize * 0.5f, transform.rotation, targetLayer);

        Debug.Log($"[ApplyAirFinisherKnockback] พบศัตรู {hitTargets.Length} คน");

        foreach (Collider target in hitTargets)
        {
            if (target.gameObject == gameObject) continue;

            PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
            if (targetHealth != null)
            {
                Debug.Log($"[ApplyAirFinisherKnockback] ตรวจสอบ {target.name}: isAirborne={targetHealth.isAirborne}, isFrozenInAir={targetHealth.isFrozenInAir}");

                // ✅ Knockback ได้เมื่ออยู่ในสถานะลอย (ไม่ว่าจะ Freeze แล้วหรือยัง)
                if (targetHealth.isAirborne)
                {
                    // ส่ง position เพื่อคำนวณ Reflect Angle
                    targetHealth.ApplyKnockback(transform.position);
                    Debug.Log($"<color=orange>[ApplyAirFinisherKnockback] เรียก ApplyKnockback() สำหรับ {target.name}</color>");
                }
                else
                {
                    Debug.LogWarning($"[ApplyAirFinisherKnockback] {target.name} ไม่ได้ Airborne (isAirborne=false) ไม่ Knockback");
                }
            }
        }
    }

    void DetectAirHit(float damage)
    {
        // คำนวณจุดเริ่มต้นและขนาดของการกล่อง
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        Vector3 boxCenter = transform.position + Vector3.up * 0.5f + transform.forward * (attackRange * 0.5f);

        // ตรวจสอบศัตรูในกล่อง
        Collider[] hitTargets = Physics.OverlapBox(boxCenter, boxSize * 0.5f, transform.rotation, targetLayer);

        Debug.Log($"Air Attack BoxCast found {hitTargets.Length} targets");

        foreach (Collider target in hitTargets)
        {
            // ไม่โจมตีตัวเอง
            if (target.gameObject == gameObject) continue;

            // ตรวจสอบว่าศัตรูอยู่ด้านหน้า
            Vector3 directionToTarget = (target.transform.position - transform.position).normalized;
            float angle = Vector3.Angle(transform.forward, directionToTarget);

            // The angle is measured between pivots, not against the box. A target whose collider
            // reaches into the box is still skipped if its centre lies more than 90 degrees off
            // the facing.
            if (angle > 90f)
            {
                continue; // ศัตรูอยู่ด้านหลัง
            }

            PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
            if (targetHealth != null)
            {
                // ส่ง Damage
                targetHealth.TakeDamage(damage, transform.position);

                // ✅ FREEZE: isAirborne=true → freeze เพื่อจับให้คอมบ่อท่า
                // isAirborne=false → ไม่ freeze เพราะอาจมี Animation อื่นเล่น
                if (targetHealth.isAirborne)
                {
                    Debug.Log($"<color=cyan>[PlayerAirCombat] {gameObject.name} เรียก FreezeInAir() สำหรับ {target.name} (isAirborne=true)</color>");
                    // Damage applies to every target in front; only airborne ones are also frozen.
                    targetHealth.FreezeInAir();
                }
                else
                {
                    Debug.Log($"[PlayerAirCombat] {target.name} ไม่ได้ลอยอยู่ (isAirborne=false) ไม่ Freeze");
                }

                Debug.Log($"{gameObject.name} Air Attack โจมตี {target.name} damage: {damage}");
            }
        }
    }

    void ResetAirCombo()
    {
        currentAirComboIndex = 0;
        isAirAttacking = false;
    }

    private bool HasParameter(Animator animator, string paramName)
    {
        // Linear scan of the controller's parameters by name.
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName) return true;
        }
        return false;
    }

    private bool IsGrounded()
    {
        // A fixed reach of 1.2 from 0.1 above the pivot; it does not follow the movement scripts'
        // groundCheckDistance.
        return Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, 1.2f);
    }

    // Gizmos สำหรับ Debug ให้มองเห็น Hitbox เฉพาะตอนบิน
    void OnDrawGizmosSelected()
    {
        // ตรวจสอบว่า Game กำลังเล่นอยู่
        if (!Application.isPlaying || IsGrounded())
            return;

        Gizmos.color = Color.yellow;
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        Vector3 boxCenter = transform.position + Vector3.up * 0.5f + transform.forward * (attackRange * 0.5f);
        // The matrix puts the origin at the box centre with the player's rotation, so the cube is
        // drawn at zero. Nothing is drawn in edit mode or while grounded.
        Gizmos.matrix = Matrix4x4.TRS(boxCenter, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, boxSize);
    }
}
