using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Same dash as Dash but read from right Shift, for the second player.
/// </summary>
public class Dash1 : MonoBehaviour
{
    [Header("Settings")]
    public float dashSpeed = 25f;    // ความเร็วขณะ Dash
    public float dashDuration = 0.3f; // ระยะเวลาที่ Dash
    public float dashCooldown = 1f;   // ระยะเวลาคูลดาวน์

    private Rigidbody rb;
    private Animator anim;

    // Flags
    private bool isDashing;
    private float nextDashTime;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();

        // ⚠️ สำคัญ: ปิด Root Motion เพราะเราใช้ Rigidbody คุม
        if (anim != null)
        {
            anim.applyRootMotion = false;
        }
    }

    [System.Obsolete]
    void Update()
    {
        // ตรวจสอบการกด Shift ขวา
        bool dashInputP2 = Keyboard.current != null && Keyboard.current.rightShiftKey.wasPressedThisFrame;
        // เช็คเงื่อนไข: กดปุ่ม + คูลดาวเสร็จ + ไม่ได้ Dash อยู่
        if (dashInputP2 && Time.time >= nextDashTime && !isDashing)
        {
            StartCoroutine(PerformDash());
        }
    }

    [System.Obsolete]
    IEnumerator PerformDash()
    {
        isDashing = true;
        // With defaults a new dash is allowed 1s after pressing, 0.7s after this 0.3s dash ends.
        nextDashTime = Time.time + dashCooldown;

        // เล่น Animation
        if (anim != null) anim.SetTrigger("Dash");

        // เริ่ม Dash
        float timer = 0f;

        // Total distance is about dashSpeed * dashDuration, e.g. 25 * 0.3 = 7.5 units.
        while (timer < dashDuration)
        {
            // คำนวณการขยับ: เดินหน้าไปทางที่ตัวละครหันหน้า (transform.forward)
            Vector3 dashStep = transform.forward * dashSpeed * Time.deltaTime;

            // บังคับแรง Y = 0 (กันตกพื้น หรือลอยขึ้นไปบนฟ้า)
            Vector3 finalPos = rb.position + new Vector3(dashStep.x, 0, dashStep.z);

            rb.MovePosition(finalPos);

            timer += Time.deltaTime;
            yield return new WaitForFixedUpdate(); // รอ FixedUpdate ถัดไป
        }

        isDashing = false;
        Debug.Log("เสร็จ Dash!");
    }
}
