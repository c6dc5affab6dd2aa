/*
 * Tracks hits, blocking, hitstun and air states for one player, whose HP lives in a PlayerStat
 * found in GameManager by roster. Attackers call TakeDamage, which checks the same object's
 * PlayerCombat for a block, subtracts HP, starts a stun and may call Die; attackers may then call
 * FreezeInAir or ApplyKnockback. Update expires the stun and raycasts for ground to maintain
 * isAirborne. While frozen, Update keeps zeroing horizontal velocity until landing or
 * freezeTimeout ends the freeze. PlayerCombat reads isStunned to refuse attacks and blocks.
 */
using JetBrains.Annotations;
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [Header("Player Identity")]
    public PlayerRoster playerRoster = PlayerRoster.P1;

    PlayerStat playerStat;

    [Header("Health Settings")]
    public bool isInvincible = false;
    /// <summary>
    /// Minimum seconds between accepted hits: with 0.5, after a hit at 3.0, any hit before 3.5
    /// returns without effect.
    /// </summary>
    public float invincibilityDuration = 0.5f;

    [Header("Hitstun Settings")]
    public bool isStunned = false;
    public float hitstunDuration = 0.3f;
    /// <summary>
    /// Replaces hitstunDuration, rather than adding to it, when a hit lands while airborne.
    /// </summary>
    public float airStunDuration = 1.5f;
    public float freezeTimeout = 0.3f; // ระยะเวลาสูงสุดที่จะ Freeze (ป้องกัน stuck)
    /// <summary>
    /// Set by FreezeInAir and compared with freezeTimeout in Update.
    /// </summary>
    private float freezeStartTime = 0f;

    [Header("Knockback Settings")]
    public float knockbackForce = 20f; // แรงกระเด็นหลัก (ทำให้กระเด็นแน่นอน)
    public float knockbackUpForce = 8f; // แรงดันขึ้น (เพื่อให้ลอยชนแล้ว freeze)

    /// <summary>
    /// Written only when playerStat exists, so without a stat entry the invincibility window never
    /// starts.
    /// </summary>
    float lastHitTime = 0;
    /// <summary>
    /// Absolute time at which Update clears isStunned. Each new unblocked hit overwrites it instead
    /// of extending it.
    /// </summary>
    float stunEndTime = 0;

    Animator anim;
    Rigidbody rb;
    /// <summary>
    /// Raised in Update when the ground check finds no ground and cleared on landing; air freeze and
    /// air stun depend on it.
    /// </summary>
    public bool isAirborne = false;
    /// <summary>
    /// True from FreezeInAir until landing, timeout or knockback. While it is true, Update zeroes X
    /// and Z velocity every frame.
    /// </summary>
    public bool isFrozenInAir = false;
    private Vector3 frozenVelocity; // เก็บความเร็วเก่า

    void Start()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();

        if (GameManager.instance != null)
        {
            // May stay null; TakeDamage then does nothing beyond the block check.
            playerStat = GameManager.instance.playerStat.Find(p => p.playerRoster == playerRoster);
        }
    }

    void Update()
    {
        // เช็คเวลา stunEndTime เพื่อ unstun อัตโนมัติ
        if (isStunned && Time.time >= stunEndTime)
        {
            isStunned = false;
            Debug.Log($"{gameObject.name} หลุดจาก Stun แล้ว! (เวลา: {Time.time})");
        }

        // เช็คว่าลงพื้นแล้วหรือยัง (ต้องเช็คก่อน Freeze Logic)
        bool grounded = IsGrounded();
        if (!grounded)
        {
            // Set on any frame without ground, including ordinary jumps and falls, not only after
            // being hit.
            isAirborne = true;
        }
        else if (isAirborne)
        {
            // isFrozenInAir is cleared before UnfreezeInAir runs, so that call finds it false and
            // leaves useGravity unchanged.
            isAirborne = false;
            isFrozenInAir = false;
            UnfreezeInAir();
            Debug.Log($"<color=green>[IsGrounded] {gameObject.name} ลงพื้นแล้ว หลุดจาก Airborne (isAirborne = FALSE)</color>");
        }

        // ===== FREEZE LOGIC (รันทุก frame ถ้า frozen) =====
        // บังคับหยุดกลางอากาศ แต่ยังตกได้
        if (isFrozenInAir && rb != null)
        {
            // Only horizontal motion is removed, so the body keeps its vertical speed and still
            // falls. Repeating this every frame also removes horizontal velocity added after
            // FreezeInAir.
            Vector3 vel = rb.linearVelocity;
            vel.x = 0; // บังคับหยุดทิศแนวระนาบ X
            vel.z = 0; // บังคับหยุดทิศแนวระนาบ Z
            // Y ยังรันต่อไปตาม Gravity = คนลอยตก
            rb.linearVelocity = vel;

            // ดีบัก: เช็ค timeout
            if (Time.time - freezeStartTime > freezeTimeout)
            {
                // Example: with freezeTimeout 0.3 and a freeze at 5.0, the first Update after 5.3
                // unfreezes the body, even if it is still in the air.
                Debug.LogWarning($"<color=orange>[FREEZE TIMEOUT] {gameObject.name} Freeze เกิน {freezeTimeout}s แล้ว! Unfreeze อัตโนมัติ</color>");
                UnfreezeInAir();
            }

            // ดีบัก: แสดง Velocity ทุก 30 frame
            if (Time.frameCount % 30 == 0)
            {
                float timeLeft = freezeTimeout - (Time.time - freezeStartTime);
                Debug.Log($"[FREEZING] {gameObject.name} กำลังถูก freeze (Vel.y={rb.linearVelocity.y:F2}, Grav={rb.useGravity}, TimeLeft={timeLeft:F1}s)");
            }
        }
    }

    // เช็คว่าลงพื้นหรือยัง
    bool IsGrounded()
    {
        // ดีบัก: ใช้ความยาว Ray สั้น + ตรวจสอบจาก bottom ของ Collider
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            // bounds.min is the lowest corner of the world-space bounds (minimum x, y and z), not
            // the bottom center, so the ray starts at one corner of the base.
            Vector3 rayOrigin = col.bounds.min; // ฐานของ Collider (ล่างสุด)
            float rayDistance = 0.1f; // ระยะเช็คสั้นลง เพื่อหลีกเลี่ยง False positive
            // With no layer mask, any collider within 0.1 below that corner counts as ground.
            bool grounded = Physics.Raycast(rayOrigin, Vector3.down, rayDistance);

            // ดีบัก: Visual Ray
            Debug.DrawRay(rayOrigin, Vector3.down * rayDistance, grounded ? Color.red : Color.green, 0.1f);

            if (isAirborne) // ดีบักเฉพาะตอนลอยอยู่
            {
                Debug.Log($"[IsGrounded] {gameObject.name} Check: grounded={grounded}, position.y={transform.position.y:F2}, colliderBottom.y={col.bounds.min.y:F2}, rayDist={rayDistance}");
            }

            return grounded;
        }

        Debug.LogWarning($"[IsGrounded] {gameObject.name} ไม่มี Collider! ใช้ raycast จาก transform.position");
        return Physics.Raycast(transform.position, Vector3.down, 0.5f);
    }

    public void TakeDamage(float damage, Vector3 attackerPosition)
    {
        // isInvincible rejects every hit. The time check uses lastHitTime from the last accepted
        // hit, blocked hits included.
        if (isInvincible || (Time.time - lastHitTime < invincibilityDuration))
        {
            return;
        }

        bool blockedHit = false;

        // เช็คว่ากำลัง Block อยู่หรือไม่
        PlayerCombat combat = GetComponent<PlayerCombat>();
        if (combat != null && combat.isBlocking)
        {
            // คำนวณมุมระหว่าง "ศัตรู" กับ "เรา"
            Vector3 dirToAttacker = (attackerPosition - transform.position).normalized;
            // Angle between this player's facing and the direction to the attacker: with
            // blockAngle 120, an attacker 50 degrees off forward is blocked and one at 70 degrees
            // is not.
            float angle = Vector3.Angle(transform.forward, dirToAttacker);

            // ถ้าศัตรูอยู่ในรัศมี Block ได้ (blockAngle)
            if (angle <= combat.blockAngle * 0.5f)
            {
                // Example: 15 damage with 0.5 becomes 7.5, which the int cast below truncates to
                // 7.
                damage *= combat.blockDamageReduction; // ลดดาเมจ
                blockedHit = true;
                Debug.Log($"{gameObject.name} Block สำเร็จ! มุม: {angle}° ลดดาเมจเหลือ {damage} (ไม่ Stun, ไม่ Knockback)");
            }
            else
            {
                Debug.Log($"{gameObject.name} Block ไม่ทัน! โดนจากมุม {angle}° (เกิน {combat.blockAngle * 0.5f}°)");
            }
        }

        if (playerStat != null)
        {
            // The cast drops any fraction, and the clamp keeps HP from going below 0.
            playerStat.HP -= (int)damage;
            playerStat.HP = Mathf.Max(playerStat.HP, 0);

            Debug.Log($"{gameObject.name} เหลือ HP: {playerStat.HP}");

            // เดิน Hitstun (ไม่เกิดเมื่อ Block สำเร็จ)
            if (!blockedHit)
            {
                isStunned = true;
                stunEndTime = Time.time + hitstunDuration;
                Debug.Log($"{gameObject.name} Stunned! จะหลุดเวลา: {stunEndTime} (ระยะเวลา {hitstunDuration}s)");

                // ยืดเวลา Stun หากอยู่กลางอากาศ
                if (isAirborne)
                {
                    // The air stun replaces the ground one: with the defaults, the stun ends 1.5 s
                    // from now instead of 0.3 s.
                    stunEndTime = Time.time + airStunDuration;
                    Debug.Log($"{gameObject.name} Air Stunned! จะหลุดเวลา: {stunEndTime} (ระยะเวลา {airStunDuration}s)");
                }
            }

            // เล่น Animation Hit (เฉพาะเมื่อไม่ Block)
            if (!blockedHit && anim != null)
            {
                if (HasParameter(anim, "Hit"))
                {
                    anim.SetTrigger("Hit");
                    Debug.Log($"{gameObject.name} เล่น Hit Animation (SetTrigger)");
                }
                else
                {
                    Debug.LogWarning($"{gameObject.name} ไม่มี Trigger 'Hit' ใน Animator! กรุณาสร้าง Parameter");
                }
            }

            // Set for blocked hits too, so a successful block also opens the invincibility window.
            lastHitTime = Time.time;

            if (playerStat.HP <= 0)
            {
                // HP stays clamped at 0, so every later accepted hit calls Die again.
                Die();
            }
        }
    }

    void Die()
    {
        Debug.Log($"{gameObject.name} ตายแล้ว!");
        // Assumes the movement script (FixedPlayer1 or FixedPlayer2) and PlayerCombat exist on this
        // object; either missing throws before the other is disabled.
        MonoBehaviour movement = GetComponent<FixedPlayer1>();
        if (movement == null) movement = GetComponent<FixedPlayer2>();
        movement.enabled = false; // ปิดการเดิน
        GetComponent<PlayerCombat>().enabled = false; // ปิดการสู้
    }

    // ===== เมธอดสำหรับ Freeze (ลอยกลางอากาศ) =====
    public void FreezeInAir()
    {
        Debug.Log($"[FreezeInAir] {gameObject.name} ถูกเรียก! isAirborne={isAirborne}, rb={(rb != null ? "OK" : "NULL")}, isFrozenInAir={isFrozenInAir}");
        
        // Only an airborne target can be frozen, so a hit on the ground never sets isFrozenInAir.
        if (!isAirborne)
        {
            Debug.LogWarning($"[FreezeInAir] {gameObject.name} ไม่ได้ Airborne! ไม่ Freeze");
            return; // ลงบนพื้นแล้ว ไม่ต้อง freeze
        }

        if (rb == null)
        {
            Debug.LogError($"[FreezeInAir] {gameObject.name} ไม่มี Rigidbody! ไม่สามารถ Freeze ได้");
            return;
        }

        // ===== บังคับให้หยุดกลางอากาศ แต่ยังตกได้ =====
        isFrozenInAir = true;
        // Restarted on each call, so repeated hits in the air keep the freeze going past a single
        // freezeTimeout.
        freezeStartTime = Time.time;
        
        // บังคับหยุดแนวนอน (X, Z) แต่ยัง Gravity ทำงานให้ลอยตก
        Vector3 frozenVel = rb.linearVelocity;
        frozenVel.x = 0; // หยุดทิศแนวระนาบ X
        frozenVel.z = 0; // หยุดทิศแนวระนาบ Z
        // Y ยังรักษา ให้ตกได้
        rb.linearVelocity = frozenVel;

        Debug.Log($"<color=yellow>[FREEZE SUCCESS] {gameObject.name} หยุดกลางอากาศแล้ว! Velocity.horizontal=0, Gravity=ON (ยังตกได้), Timeout={freezeTimeout}s</color>");
    }

    // ===== เมธอดสำหรับ Unfreeze (ตกลงพื้น) =====
    public void UnfreezeInAir()
    {
        if (rb == null) return;

        if (isFrozenInAir)
        {
            isFrozenInAir = false;
            // FreezeInAir leaves useGravity as it is; this sets it on regardless of its earlier
            // value.
            rb.useGravity = true; // เปิด Gravity ให้ตก
            Debug.Log($"<color=cyan>[UNFREEZE] {gameObject.name} ปลดการหยุดกลางอากาศ (Gravity=ON)</color>");
        }
    }

    // ===== เมธอดสำหรับ Knockback =====
    public void ApplyKnockback(Vector3 attackerPosition)
    {
        Debug.Log($"<color=magenta>[ApplyKnockback] {gameObject.name} ถูกเรียก! rb={(rb != null ? "OK" : "NULL")}, isAirborne={isAirborne}, isFrozen={isFrozenInAir}</color>");
        
        if (rb == null)
        {
            Debug.LogError($"[ApplyKnockback] {gameObject.name} ไม่มี Rigidbody! ไม่สามารถกระเด็นได้");
            return;
        }

        // ปลด Freeze ก่อน เพื่อให้ knockback ทำงาน
        if (isFrozenInAir)
        {
            // Unfreezing first matters: otherwise Update would zero the X and Z of the knockback
            // velocity on the next frame.
            UnfreezeInAir();
            Debug.Log($"<color=cyan>[ApplyKnockback] Force unfreeze {gameObject.name} ก่อน knockback</color>");
        }

        // คำนวณทิศทง Knockback (ออกจากตัวแอตแทกเกอร์)
        Vector3 knockbackDirection = (transform.position - attackerPosition).normalized;
        // y is zeroed after normalizing, so height differences shorten the push. Example: an
        // attacker at (0,0,0) and a target at (3,4,0) give (0.6,0.8,0), then (0.6,0,0), and with
        // force 20 and up 8 a velocity of (12,8,0). Equal positions give only the upward 8.
        knockbackDirection.y = 0; // ไม่ knockback ขึ้น

        // บังคับกระเด็น สูง แรง และไกลด้วย Constant Velocity
        // (ใช้ linearVelocity ให้กระเด็นได้มากที่สุด แทนการ AddForce)
        Vector3 knockbackVelocity = knockbackDirection * knockbackForce + Vector3.up * knockbackUpForce;
        
        // DEBUG: เช็ค rigidbody constraints
        Debug.Log($"[ApplyKnockback] Rigidbody constraints: {rb.constraints}");
        
        // Assigning the velocity replaces all current motion, so the result doesn't depend on mass
        // or on the speed the body already had.
        rb.linearVelocity = knockbackVelocity;

        Debug.Log($"<color=magenta>[KNOCKBACK SUCCESS] {gameObject.name} ถูกกระเด็น! Direction: {knockbackDirection}, Velocity: {knockbackVelocity}, Force(H/V): {knockbackForce}/{knockbackUpForce}</color>");
    }

    // ตรวจสอบว่า Animator มี Parameter ที่ต้องการหรือเปล่า
    bool HasParameter(Animator animator, string paramName)
    {
        // Same exact-name scan as in PlayerCombat, without the logging.
        if (animator == null) return false;

        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
            {
                return true;
            }
        }

        return false;
    }
}
