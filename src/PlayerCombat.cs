/*
 * Turns keyboard input into melee attacks and blocking for one player, whose PlayerStat is found
 * in GameManager by roster. Each frame, Update first clears the attack state once the current
 * clip's length has elapsed. HandleComboInput may then call PerformAttack, which steps through
 * playerStat.groundCombos, drives the Animator and calls DetectHit to damage targets in a box in
 * front; the last move in the list also calls ApplyFinisherKnockback. HandleBlock runs afterwards
 * and sets isBlocking, which PlayerHealth.TakeDamage reads together with blockAngle and
 * blockDamageReduction.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerCombat : MonoBehaviour
{
    [Header("Player Identity")]
    public PlayerRoster playerRoster = PlayerRoster.P1;

    [Header("References")]
    Animator anim;
    PlayerStat playerStat;
    Rigidbody rb;

    [Header("Attack Detection")]
    public float attackRange = 1.5f;
    /// <summary>
    /// Width and height are the box's local X and Y sizes. DetectHit centers the box 1 unit up,
    /// while ApplyFinisherKnockback centers it at half of attackHeight.
    /// </summary>
    public float attackWidth = 1.0f; // ความกว้าง
    public float attackHeight = 1.5f; // ความสูง
    /// <summary>
    /// Both OverlapBox queries return only colliders on these layers. The attacker's own collider
    /// is still skipped explicitly in case it shares a layer.
    /// </summary>
    public LayerMask targetLayer;

    [Header("Combat State")]
    public bool isAttacking = false;
    /// <summary>
    /// Index into playerStat.groundCombos of the next move to perform. It wraps to 0 after the last
    /// move, and both HandleComboInput and PerformAttack bounds-check it because the list can
    /// change size.
    /// </summary>
    [SerializeField] int currentComboIndex = 0;
    /// <summary>
    /// Time of the latest attack attempt, compared against the current move's timeToReset to drop
    /// an unfinished combo.
    /// </summary>
    float lastAttackTime = 0;
    float attackAnimationEndTime = 0; // เวลาที่ Animation ควรจะจบ

    [Header("Block Settings")]
    public bool isBlocking = false;
    /// <summary>
    /// Multiplier, not a subtraction: with 0.5, a 20-damage hit becomes 10 when the block succeeds.
    /// </summary>
    public float blockDamageReduction = 0.5f; // ลดดาเมจเหลือ 50%
    /// <summary>
    /// Full width of the blocking cone. TakeDamage compares against half of it, so 120 lets
    /// attackers within 60 degrees of forward be blocked.
    /// </summary>
    public float blockAngle = 120f; // มุมที่ Block ได้ (ซ้าย-ขวา)

    void Start()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();

        if (GameManager.instance != null)
        {
            // Find returns null when no entry matches this roster, and the field also stays null
            // when GameManager.instance is missing; either way Update does nothing.
            playerStat = GameManager.instance.playerStat.Find(p => p.playerRoster == playerRoster);
        }
    }

    void Update()
    {
        if (playerStat == null) return;

        // attackAnimationEndTime is only moved forward when a clip is played. If PerformAttack
        // couldn't play one, the stale time is already past, and this clears isAttacking on the
        // next frame.
        if (isAttacking && Time.time >= attackAnimationEndTime)
        {
            isAttacking = false;

            if (anim != null)
            {
                anim.SetBool("IsAttacking", false);
                anim.SetFloat("Speed", 0);
                Debug.Log("Animation finished, IsAttacking=false, transition to Idle");
            }
        }


        // Combo input is handled before blocking, so a J press is judged against last frame's
        // isBlocking. If K is first pressed in this same frame, the attack still goes out, and
        // HandleBlock then refuses the block because isAttacking is now true.
        HandleComboInput();
        HandleBlock();
    }

    void HandleBlock()
    {
        PlayerHealth health = GetComponent<PlayerHealth>();

        // เช็คปุ่ม K (Block)
        if (Keyboard.current != null && Keyboard.current.kKey.isPressed)
        {
            // Block ได้เฉพาะเมื่อไม่ได้โจมตี และไม่ได้ Stun
            if (!isAttacking && (health == null || !health.isStunned))
            {
                // Once set, isBlocking is cleared only when K is released; becoming stunned while
                // K stays held leaves it true.
                isBlocking = true;

                if (anim != null)
                {
                    anim.SetBool("IsBlocking", true);
                }
            }
        }
        else
        {
            if (isBlocking)
            {
                isBlocking = false;

                if (anim != null)
                {
                    anim.SetBool("IsBlocking", false);
                    anim.SetFloat("Speed", 0);
                }
            }
        }
    }

    void HandleComboInput()
    {
        // ถ้าถูก Stun ห้ามกดท่าใหม่
        PlayerHealth health = GetComponent<PlayerHealth>();
        // A stunned player neither attacks nor has the combo timer checked this frame.
        if (health != null && health.isStunned) return;

        // ป้องกัน index เก่าเกินจำนวนใหม่
        if (playerStat.groundCombos == null || playerStat.groundCombos.Count == 0)
        {
            // An empty or missing list parks the index at 0, so a later non-empty list starts from
            // its first move.
            currentComboIndex = 0;
            return;
        }

        // Clamps an index left over from a longer list before it is used to read timeToReset
        // below.
        if (currentComboIndex >= playerStat.groundCombos.Count)
        {
            currentComboIndex = 0;
        }

        float resetTime = playerStat.groundCombos[currentComboIndex].timeToReset;
        // Uses the reset time of the move that would come next. Example: with timeToReset 0.8 and
        // the last attack at 10.0, at 10.9 the gap of 0.9 exceeds 0.8 and the combo restarts from
        // index 0. At index 0 there is nothing to reset.
        if (Time.time - lastAttackTime > resetTime && currentComboIndex > 0)
        {
            ResetCombo();
        }

        // เช็คปุ่ม J
        if (Keyboard.current != null && Keyboard.current.jKey.wasPressedThisFrame)
        {
            Debug.Log($"<color=cyan>===== กดปุ่ม J! isBlocking={isBlocking}, isAttacking={isAttacking} =====");

            if (!isBlocking)
            {
                PerformAttack();
            }
            else
            {
                Debug.Log($"<color=red>ไม่สามารถโจมตีได้ เพราะกำลัง Block อยู่!</color>");
            }
        }
    }

    void PerformAttack()
    {
        Debug.Log($"<color=yellow>>>> PerformAttack() called! currentComboIndex={currentComboIndex}</color>");
        
        // These two are set before any check, so an early return below still leaves isAttacking
        // true until Update sees that the old end time has passed.
        lastAttackTime = Time.time;
        isAttacking = true;

        // ตรวจสอบ playerStat
        if (playerStat == null)
        {
            Debug.LogError("<color=red>ERROR: playerStat is NULL!</color>");
            return;
        }

        // ตรวจสอบ groundCombos
        if (playerStat.groundCombos == null || playerStat.groundCombos.Count == 0)
        {
            Debug.LogError("<color=red>ERROR: groundCombos is NULL or EMPTY!</color>");
            return;
        }

        // ตรวจสอบ index
        if (currentComboIndex >= playerStat.groundCombos.Count)
        {
            Debug.LogError($"<color=red>ERROR: currentComboIndex ({currentComboIndex}) >= groundCombos.Count ({playerStat.groundCombos.Count})!</color>");
            // Falls back to the first move instead of aborting the attack.
            currentComboIndex = 0;
        }

        AttackMove currentMove = playerStat.groundCombos[currentComboIndex];
        Debug.Log($"<color=cyan>Attack Move: {currentMove?.animationClip?.name ?? "NULL"}, Damage={currentMove.damage}</color>");

        // ตรวจสอบ Animator
        if (anim == null)
        {
            Debug.LogError($"<color=red>ERROR: Animator is NULL!</color>");
        }
        // ตรวจสอบ Animation Clip
        else if (currentMove.animationClip == null)
        {
            Debug.LogError($"<color=red>ERROR: animationClip is NULL for combo index {currentComboIndex}!</color>");
        }
        else
        {
            // เล่น Animation
            Debug.Log($"<color=lime>พยายาม Set ComboIndex={currentComboIndex} + Trigger AttackTrigger</color>");

            // Set ComboIndex
            if (HasParameter(anim, "ComboIndex"))
            {
                anim.SetInteger("ComboIndex", currentComboIndex);
                Debug.Log($"<color=lime>✓ Set ComboIndex = {currentComboIndex}</color>");
            }
            else
            {
                Debug.LogWarning($"<color=red>✗ Animator ไม่มี Parameter 'ComboIndex'!</color>");
            }

            // Set IsAttacking
            if (HasParameter(anim, "IsAttacking"))
            {
                anim.SetBool("IsAttacking", true);
                Debug.Log($"<color=lime>✓ Set IsAttacking = true</color>");
            }

            // Set Trigger
            if (HasParameter(anim, "AttackTrigger"))
            {
                // After the trigger, attackAnimationEndTime becomes now plus the clip length. A
                // 0.6 s clip started at 12.0 keeps isAttacking true until Update runs at or after
                // 12.6.
                anim.SetTrigger("AttackTrigger");
                Debug.Log($"<color=lime>✓ Set Trigger: AttackTrigger</color>");
            }
            else
            {
                Debug.LogWarning($"<color=red>✗ Animator ไม่มี Trigger 'AttackTrigger'!</color>");
            }

            // กำหนดเวลาที่ Animation จะจบ
            attackAnimationEndTime = Time.time + currentMove.animationClip.length;
        }

        Debug.Log($"Attack Hit[{currentComboIndex+1}/{playerStat.groundCombos.Count}]: {currentMove.animationClip?.name ?? "No Animation"} (Dmg: {currentMove.damage})");
        // Damage is dealt right on the button press, not at a point in the animation, and it is
        // dealt even when no animator or clip was available.
        DetectHit(currentMove.damage);

        // ===== COMBO FINISHER: ApplyKnockback เมื่อเป็นท่าสุดท้าย =====
        bool isFinisher = (currentComboIndex == playerStat.groundCombos.Count - 1);
        // With three moves, index 2 is the finisher: DetectHit has already damaged the targets,
        // and they are then knocked back in the same call.
        if (isFinisher)
        {
            Debug.Log($"<color=red>[COMBO FINISHER] {gameObject.name} ท่าสุดท้าย! กำลังจะ Knockback</color>");
            ApplyFinisherKnockback();
        }

        // เพิ่ม combo index สำหรับท่าถัดไป
        currentComboIndex++;
        // Example with three moves: after index 2 the increment gives 3, which wraps to 0, so the
        // next press starts the combo again.
        if (currentComboIndex >= playerStat.groundCombos.Count)
        {
            currentComboIndex = 0;
            Debug.Log($"<color=green>[COMBO RESET] {gameObject.name} Combo จบแล้ว รีเซ็ตกลับไปท่าแรก</color>");
        }
    }

    void ResetCombo()
    {
        currentComboIndex = 0;
        // Clears the attack flag early, which can let blocking start before the animation's end
        // time; the animator is told too, since Update's end check no longer runs for this attack.
        isAttacking = false; // รีเซ็ต isAttacking ด้วย
        if (anim != null) anim.SetBool("IsAttacking", false);
    }

    // ตรวจสอบว่า Animator มี Parameter ที่ต้องการหรือเปล่า
    bool HasParameter(Animator animator, string paramName)
    {
        // Scans animator.parameters by exact, case-sensitive name and ignores each parameter's
        // type. It logs the full list on every call.
        if (animator == null)
        {
            Debug.LogError($"HasParameter: Animator is NULL!");
            return false;
        }

        // Debug: แสดงรายการ Parameter ทั้งหมด
        string paramList = string.Join(", ", System.Array.ConvertAll(animator.parameters, p => p.name));

        Debug.Log($"<color=orange>Checking for Parameter: '{paramName}'</color>");
        Debug.Log($"<color=orange>Available Parameters: {paramList}</color>");

        // เช็คว่ามีหรือเปล่า
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
            {
                Debug.Log($"<color=lime>✓ Found Parameter: '{paramName}' (Type: {param.type})</color>");
                return true;
            }
        }

        Debug.LogWarning($"<color=red>✗ Parameter '{paramName}' NOT FOUND!</color>");
        return false;
    }

    void ApplyFinisherKnockback()
    {
        Debug.Log($"<color=orange>[ApplyFinisherKnockback] {gameObject.name} กำลังหาศัตรูเพื่อ knockback...</color>");
        
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        // Same box size as DetectHit, but centered attackHeight/2 above the position instead of 1
        // unit. The two boxes coincide only when attackHeight is 2; with the default 1.5, this one
        // sits 0.25 lower.
        Vector3 detectPos = transform.position + (Vector3.up * (attackHeight * 0.5f)) + (transform.forward * (attackRange * 0.5f));
        
        Collider[] hitTargets = Physics.OverlapBox(detectPos, boxSize * 0.5f, transform.rotation, targetLayer);
        Debug.Log($"[ApplyFinisherKnockback] พบศัตรู {hitTargets.Length} คน");

        foreach (Collider target in hitTargets)
        {
            // There is no facing-angle filter here, and ApplyKnockback runs even if the target
            // blocked or ignored the damage just dealt.
            if (target.gameObject == gameObject) continue;

            PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
            if (targetHealth != null)
            {
                // ดีบัก: แสดงสถานะของเป้าหมาย
                Debug.Log($"[ApplyFinisherKnockback] ตรวจสอบ {target.name}: isAirborne={targetHealth.isAirborne}, isFrozenInAir={targetHealth.isFrozenInAir}");
                
                // ===== COMBO FINISHER: ไม่เช็ค isAirborne =====
                // ท่าสุดท้ายต้อง knockback ได้เสมอ โดยไม่ว่าเป้าหมายจะอยู่บนดินหรือบนอากาศ
                targetHealth.ApplyKnockback(transform.position);
                Debug.Log($"<color=orange>[ApplyFinisherKnockback] เรียก ApplyKnockback() สำหรับ {target.name} (Ground Combo Finisher)</color>");
            }
        }
    }

    /// <summary>
    /// Queries an oriented box of attackWidth by attackHeight by attackRange, centered 1 unit up
    /// and half of attackRange forward. OverlapBox takes half-extents, hence boxSize * 0.5f. Hits
    /// are then filtered by angle, and every remaining collider with a PlayerHealth takes the
    /// damage.
    /// </summary>
    void DetectHit(float damage)
    {
        // 1. กำหนดพิกัดและขนาดของ Box
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        
        // จุดกึ่งกลางของ Box จะลอยอยู่ข้างหน้าเราเพื่อให้เช็คได้
        Vector3 detectPos = transform.position + (Vector3.up * 1f) + (transform.forward * (attackRange * 0.5f));

        // 2. ยิง BoxCast เพื่อเช็คเป้าหมาย
        Collider[] hitTargets = Physics.OverlapBox(detectPos, boxSize * 0.5f, transform.rotation, targetLayer);

        Debug.Log($"BoxCast detecting at {detectPos}, found {hitTargets.Length} targets");

        foreach (Collider target in hitTargets)
        {
            // A target with several colliders in targetLayer appears once per collider. With a
            // positive invincibilityDuration, PlayerHealth ignores the repeats in the same frame.
            if (target.gameObject == gameObject) continue; // ห้ามตีตัวเอง

            // 3. เช็คมุม ว่าศัตรูอยู่ทางหน้าเราไหม
            Vector3 dirToTarget = (target.transform.position - transform.position).normalized;
            // Angle in degrees; 0 means straight ahead.
            float angle = Vector3.Angle(transform.forward, dirToTarget);

            // The angle is measured to the target's center, so exactly 90 degrees (directly to the
            // side) still counts as a hit. Because the box already lies in front, this mainly
            // drops colliders whose center is behind the attacker.
            if (angle > 90f) // ถ้ามุมเกิน 90 องศา แสดงว่าอยู่หลังเราหรือด้านข้าง
            {
                Debug.Log($"Target {target.name} is behind (angle: {angle}°), skipped");
                continue;
            }

            // ดีบัก: แสดงสถานะของเป้าหมาย
            Debug.Log($"Hit detected on: {target.name} (angle: {angle}°)");

            // 4. ค้นหาสคริปต์ PlayerHealth ของตัวที่โดนตี
            PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
            if (targetHealth != null)
            {
                // Passing the attacker's position lets TakeDamage check whether the target's block
                // faces this attacker.
                targetHealth.TakeDamage(damage, transform.position);
                
                // CRITICAL: เรียก FreezeInAir() ถ้าเป้าหมายอยู่กลางอากาศ
                if (targetHealth.isAirborne)
                {
                    Debug.Log($"<color=cyan>[PlayerCombat] {gameObject.name} เรียก FreezeInAir() สำหรับ {target.name} (isAirborne=true)</color>");
                    // The airborne check comes after TakeDamage whether or not that call applied
                    // damage, so a target inside its invincibility window is still frozen.
                    targetHealth.FreezeInAir();
                }
                else
                {
                    Debug.Log($"[PlayerCombat] {target.name} ไม่ได้ลอยอยู่ (isAirborne=false) ไม่ Freeze");
                }
                
                Debug.Log($"{gameObject.name} โจมตี {target.name} damage: {damage}");
            }
            else
            {
                Debug.LogWarning($"{target.name} ไม่มี PlayerHealth component!");
            }
        }
    }

    // --- วาดเส้นเช็คระยะใน Scene View (Gizmos) ---
    void OnDrawGizmosSelected()
    {
        // Drawn only in play mode. The matrix uses the same center and rotation as DetectHit, so a
        // cube of boxSize at the local origin outlines the hit box.
        if (!Application.isPlaying) return;
        Gizmos.color = Color.red;
        // เอาขนาดและตำแหน่งตามที่เราปรับใน DetectHit
        Vector3 boxSize = new Vector3(attackWidth, attackHeight, attackRange);
        Gizmos.matrix = Matrix4x4.TRS(transform.position + Vector3.up * 1f + transform.forward * (attackRange * 0.5f), transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, boxSize);
    }
}
