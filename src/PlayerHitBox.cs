using UnityEngine;

/// <summary>
/// Self-expiring hitbox: duration counts down each frame and the object in hitbox is disabled once
/// it reaches zero.
/// </summary>
public class PlayerHitBox : MonoBehaviour
{



    public GameObject hitbox;
    public int hitBoxValue;
    public float duration;



    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(duration);
        SignalCheck();
    }
    void OnTriggerEnter(Collider other)
    {
        //เช็คว่าตัวที่โดนชน คือ ผู้เล่น(Tag Player)
        if (other.CompareTag("Player"))
        {
            Attack(hitBoxValue, other.GetComponent<PlayerHealth>());
        }

    }

    public void SignalCheck()
    {
        if (duration <= 0)
        {
            hitbox.SetActive(false);
        }
        // Keeps counting below zero, so SetActive(false) is repeated every frame after expiry.
        duration -= Time.deltaTime;
    }

    public void SetHitBoxDuaration(float time)
    {
        duration = time;
    }

    public void Attack(int damage, PlayerHealth other)
    {
        // Takes the whole value from the hit player's PlayerStat in GameManager, matched by roster,
        // with no block, stun or invincibility checks.
        GameManager.instance.playerStat.Find(p => p.playerRoster == other.playerRoster).HP -= damage;
    }


}
