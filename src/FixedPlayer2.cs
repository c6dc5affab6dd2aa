/*
 * Moves the second player along the world Z axis with the arrow keys and jumps on the up arrow,
 * using a Rigidbody rather than root motion. Update reads input and the flags of PlayerCombat,
 * PlayerHealth, PlayerAirCombat and PlayerLauncher on the same object, stores a direction in
 * moveDirection and drives the Animator. FixedUpdate turns that direction into velocity. An
 * attacking, blocking, stunned or air-attacking player can neither walk nor jump; a launched
 * player cannot walk but can still jump when grounded.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FixedPlayer2 : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 10f;
    public float jumpForce = 12f;
    public float groundCheckDistance = 1.2f;

    /// <summary>
    /// The Jump trigger goes to this inspector-assigned Animator; the Speed parameter goes to anim,
    /// which GetComponent finds.
    /// </summary>
    public Animator m_animator;
    private Rigidbody rb;
    private Animator anim;
    /// <summary>
    /// Either (0,0,±1) or zero; it is written in Update and scaled by moveSpeed in FixedUpdate.
    /// </summary>
    private Vector3 moveDirection;
    private PlayerCombat combat;
    private PlayerHealth health;
    private PlayerAirCombat airCombat;
    private PlayerLauncher launcher;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        combat = GetComponent<PlayerCombat>();
        health = GetComponent<PlayerHealth>();
        airCombat = GetComponent<PlayerAirCombat>();
        launcher = GetComponent<PlayerLauncher>();

        // Freezing X position keeps the player in the Y/Z plane, and frozen rotation stops physics
        // from tipping the body; facing is set through transform.forward instead.
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        rb.useGravity = true;
        if (anim != null) anim.applyRootMotion = false;
    }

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
            // FixedUpdate itself checks only combat and stun, so zeroing here is what stops
            // horizontal motion while air-attacking or launched.
            moveDirection = Vector3.zero;
            if (anim != null) anim.SetFloat("Speed", 0f);

            // ถ้าไม่ว่าง ก็จบตรงนี้
            // แต่ถ้าโดนดีด เรากำหนดว่าห้ามเดิน แต่ยังให้ไหลไปเช็ค input กระโดดด้านล่าง
            if (isBusy) return;
        }

        // ดึงค่าจาก 2 ปุ่ม
        float horaxis = 0f;
        // While launched, horaxis stays 0, so the player cannot steer but the jump check below
        // still runs. Holding both arrows gives 1 - 1 = 0, so the player stands still.
        if (Keyboard.current != null && !isLaunched)
        {
            // คำนวณ: ขวา(→) - ซ้าย(←) 
            horaxis = (Keyboard.current.rightArrowKey.isPressed ? 1f : 0f) - (Keyboard.current.leftArrowKey.isPressed ? 1f : 0f);

            // คูณด้วยความเร็ว
            horaxis *= moveSpeed;
        }

        // ทิศทางเดิน (Z คือหน้า-หลัง)
        moveDirection = new Vector3(0, 0, horaxis).normalized;

        // หมุนตัวละครให้หันไปทางที่เดิน
        if (horaxis != 0)
        {
            // The magnitude (±10) does not matter; the body turns to face +Z or -Z. With no key
            // held, the last facing is kept.
            transform.forward = new Vector3(0, 0, horaxis);
        }


        if (anim != null)
        {
            // ใช้ค่า Abs เพื่อให้ Speed เป็นบวกเสมอ
            // Speed parameter receives moveSpeed (10 by default) while walking.
            anim.SetFloat("Speed", Mathf.Abs(horaxis));
        }


        // กดกระโดด (↑)
        if (Keyboard.current != null && Keyboard.current.upArrowKey.wasPressedThisFrame)
        {
            // 5. เงื่อนไข: ถ้าว่าง + อยู่บนพื้น -> ให้กด ↑ ได้
            if (!isBusy && IsGrounded())
            {
                // ✅ กระโดดได้ทั้งตอน "ปกติ" และตอน "โดน Launch (isLaunched=true)"
                // แต่จะ "ห้าม" ถ้าตอนตี หรือ Block
                rb.velocity = new Vector3(rb.velocity.x, jumpForce, rb.velocity.z);
                Debug.Log($"Jump Success! (isLaunching={isLaunched})");
                m_animator.SetTrigger("Jump");
            }
        }

        // 📏 Debug: เส้นเช็คพื้น
        Debug.DrawRay(transform.position + Vector3.up * 0.1f, Vector3.down * groundCheckDistance, Color.red);
    }

    [System.Obsolete]
    void FixedUpdate()
    {
        // ถ้าโดน Block หรือ กำลังตี -> หยุดเดิน
        if (combat != null && (combat.isAttacking || combat.isBlocking))
        {
            // Only horizontal velocity is zeroed; Y is kept, so an attacking or blocking player
            // still falls.
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
            return;
        }

        // ถ้าโดน Stun -> หยุดเดิน
        if (health != null && health.isStunned)
        {
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
            return;
        }

        // Y velocity is kept so gravity and jumps carry on. For example, holding the right arrow
        // gives moveDirection.z = 1, so Z velocity = 1 * 10 = 10.
        Vector3 targetVelocity = new Vector3(0, rb.velocity.y, moveDirection.z * moveSpeed);
        rb.velocity = targetVelocity;
    }

    bool IsGrounded()
    {
        // The player counts as grounded when a ray from 0.1 above the pivot hits any collider
        // within groundCheckDistance; with 1.2, the ray reaches 1.1 below the pivot.
        return Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, groundCheckDistance);
    }
}
