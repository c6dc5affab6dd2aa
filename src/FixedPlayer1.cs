using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Player 1 movement on A/D and W. Motion is along world Z only; X position is frozen so both
/// players stay on one line.
/// </summary>
public class FixedPlayer1 : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 10f;      // ความเร็วเดิน
    public float jumpForce = 12f;      // แรงกระโดด
    public float groundCheckDistance = 1.2f; // ระยะเช็คพื้น (ต้องยาวเผื่อโมเดลสูง)

    public Animator m_animator;
    private Rigidbody rb;
    private Animator anim;
    private Vector3 moveDirection;
    private PlayerCombat combat;
    private PlayerHealth health;
    private PlayerAirCombat airCombat;
    private PlayerLauncher launcher;

    /// <summary>
    /// Fetched components other than rb may be missing; every use below checks for null except rb
    /// and m_animator.
    /// </summary>
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        combat = GetComponent<PlayerCombat>();
        health = GetComponent<PlayerHealth>();
        airCombat = GetComponent<PlayerAirCombat>();
        launcher = GetComponent<PlayerLauncher>();

        // 🔒 ล็อคร่างกาย ห้ามบิดตัว/ห้ามเอียง/ห้ามหมุน เพื่อให้เดินตรง
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        // ให้ Rigidbody จัดการแรงโน้มถ่วง
        rb.useGravity = true;

        // ปิด Root Motion เพื่อไม่ให้ Animation ย้ายตัวละคร (ควบคุมด้วย Rigidbody)
        if (anim != null) anim.applyRootMotion = false;
    }

    /// <summary>
    /// Update reads input and sets moveDirection; FixedUpdate applies it to velocity.
    /// </summary>
    [System.Obsolete]
    void Update()
    {
        // 1. เช็คว่า Combat หรือเปล่า? (ห้ามเดินตอนกำลังตี ตอนบล็อก หรือตอนโดน Stun)
        bool isBusy = (combat != null && combat.isAttacking)
            || (health != null && health.isStunned)
            || (combat != null && combat.isBlocking)
            || (airCombat != null && airCombat.isAirAttacking);

        // 2. เช็คว่าโดนดีดอยู่หรือเปล่า? (ห้ามเดิน แต่ยังกระโดดได้)
        bool isLaunched = launcher != null && launcher.isLaunching;

        // 3. เงื่อนไข: ถ้าไม่ว่าง หรือ โดนดีด -> หยุดเดิน
        if (isBusy || isLaunched)
        {
            // Also cleared while launched, so FixedUpdate stops driving Z velocity during a
            // launch.
            moveDirection = Vector3.zero;
            if (anim != null) anim.SetFloat("Speed", 0f);

            // ถ้าไม่ว่าง ก็จบตรงนี้
            // แต่ถ้าโดนดีด เรากำหนดว่าห้ามเดิน แต่ยังให้ไหลไปเช็ค input กระโดดด้านล่าง
            if (isBusy) return;
        }

        // ดึงค่าจาก 2 ปุ่ม
        float horaxis = 0f;
        // horaxis is -moveSpeed, 0 or +moveSpeed; pressing A and D together cancels to 0.
        if (Keyboard.current != null && !isLaunched)
        {
            // คำนวณ: ขวา(D) - ซ้าย(A) 
            horaxis = (Keyboard.current.dKey.isPressed ? 1f : 0f) - (Keyboard.current.aKey.isPressed ? 1f : 0f);

            // คูณด้วยความเร็ว
            horaxis *= moveSpeed;
        }

        // ทิศทางเดิน (Z คือหน้า-หลัง)
        moveDirection = new Vector3(0, 0, horaxis).normalized;

        // หมุนตัวละครให้หันไปทางที่เดิน
        if (horaxis != 0)
        {
            // Only Z is set, so the player faces straight +Z or -Z; with horaxis 0 the last facing
            // is kept.
            transform.forward = new Vector3(0, 0, horaxis);
        }


        if (anim != null)
        {
            // ใช้ค่า Abs เพื่อให้ Speed เป็นบวกเสมอ
            // The Speed parameter gets moveSpeed (10 by default), not 1, while walking.
            anim.SetFloat("Speed", Mathf.Abs(horaxis));
        }


        // กดกระโดด (W)
        if (Keyboard.current != null && Keyboard.current.wKey.wasPressedThisFrame)
        {
            // 5. เงื่อนไข: ถ้าว่าง + อยู่บนพื้น -> ให้กด W ได้
            if (!isBusy && IsGrounded())
            {
                // ✅ กระโดดได้ทั้งตอน "ปกติ" และตอน "โดน Launch (isLaunched=true)"
                // แต่จะ "ห้าม" ถ้าตอนตี หรือ Block
                rb.velocity = new Vector3(rb.velocity.x, jumpForce, rb.velocity.z);
                Debug.Log($"Jump Success! (isLaunching={isLaunched})");
                // m_animator is a serialized field separate from anim; it must be assigned or this
                // throws after the jump velocity is already set.
                m_animator.SetTrigger("Jump");
            }
        }

        // 📏 Debug: เส้นเช็คพื้น
        Debug.DrawRay(transform.position + Vector3.up * 0.1f, Vector3.down * groundCheckDistance, Color.red);
    }

    /// <summary>
    /// Keeps Y velocity so gravity and jumps still act, and zeroes X and Z while attacking,
    /// blocking or stunned.
    /// </summary>
    [System.Obsolete]
    void FixedUpdate()
    {
        // ถ้าโดน Block หรือ กำลังตี -> หยุดเดิน
        if (combat != null && (combat.isAttacking || combat.isBlocking))
        {
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
            return;
        }

        // ถ้าโดน Stun -> หยุดเดิน
        if (health != null && health.isStunned)
        {
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
            return;
        }


        // moveDirection is normalized, so walk speed is exactly moveSpeed and not moveSpeed
        // squared.
        Vector3 targetVelocity = new Vector3(0, rb.velocity.y, moveDirection.z * moveSpeed);
        rb.velocity = targetVelocity;
    }

    // ฟังก์ชันเช็คพื้นด้วย Raycast
    bool IsGrounded()
    {
        // ยิงแสงจากกลางตัว (0.1 บน) ลงไปข้างล่าง
        return Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, groundCheckDistance);
    }

}
