/*
 * A pickup trigger: when a collider tagged Player enters, it looks up that player's PlayerStat in
 * GameManager by roster and applies this item. Poison stores the item and subtracts score from HP,
 * while a mask stores the item and adds score; either way itemOnMap is then destroyed.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerDetector : MonoBehaviour
{
    public Item itemData;
    public int score;
    public GameObject itemOnMap;

    private PlayerStat player;

    private SpawnItem spawnItem;

    private void Awake()
    {
        itemData = GetComponent<Item>();
    }
    private void Start()
    {
        spawnItem = FindAnyObjectByType<SpawnItem>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            PlayerHealth p = other.GetComponent<PlayerHealth>();
            GetPlayerStat(p);
            SendItemToPlayer(itemData);
            
        }
    }

    private void GetPlayerStat(PlayerHealth playerHealth)
    {
        foreach(PlayerStat p in FindAnyObjectByType<GameManager>().playerStat)
        {
            // If several entries share the roster, the last match is kept.
            if(p.playerRoster == playerHealth.playerRoster)
            {
                player = p;
            }
        }  
    }

    private void SendItemToPlayer(Item item)
    {
        // Item types other than poison and mask leave the item on the map.
        if (item.itemType == ItemType.poison)
        {
            player.itemSlot = itemData;
            player.HP -= score;

            itemOnMap.SetActive(false);
            Destroy(itemOnMap);
        }
        else if(item.itemType == ItemType.mask)
        {
            player.maskSlot = itemData;
            player.score += score;

            itemOnMap.SetActive(false);
            Destroy(itemOnMap);
        }
    }
}
