/*
 * A single persistent match controller that counts down the round timer and decides the winner
 * every frame from the two PlayerStat entries. The timer only runs while a round is marked played
 * and no winner is set. Scene-loading methods toggle isPlayed, and ResetGameManager restores HP,
 * score and timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public Maps maps;
    public List<PlayerStat> playerStat;
    public float timerLimiter;
    public float timer;
    public PlayerRoster Winner;
    public bool hasWinner;
    public bool isPlayed;
    public GameObject mapSelector;
    public AudioSource[] audioSource;
    public bool isPlaying;

    private void Awake()
    {
        // A second copy, for example one created when its scene reloads, destroys itself, so the
        // first copy keeps its state.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        CountDown();
        WinCondition();
        PlaySound(isPlaying);
    }

    private void CountDown()
    {
        if (timer > 0 && Winner == PlayerRoster.Null && isPlayed)
        {
            timer -= Time.deltaTime;
        }
    }

    private void WinCondition()
    {
        // A time-out decides by score. A tie sets Winner to Null but still sets hasWinner; for
        // example, 3 vs 3 is a draw.
        if (timer <= 0)
        {
            if (playerStat[0].score > playerStat[1].score)
            {
                Winner = PlayerRoster.P1;
                hasWinner = true;
            }
            else if (playerStat[0].score < playerStat[1].score)
            {
                Winner = PlayerRoster.P2;
                hasWinner = true;
            }
            else
            {
                Winner = PlayerRoster.Null;
                hasWinner = true;
            }
        }
        else if (timer >= 0)
        {
            // Before time runs out, a player at 0 HP or less loses. Index 0 is treated as P1 and
            // index 1 as P2, so the list needs at least two entries in that order.
            if (playerStat[0].HP <= 0)
            {
                Winner = PlayerRoster.P2;
                hasWinner = true;
            }
            else if (playerStat[1].HP <= 0)
            {
                Winner = PlayerRoster.P1;
                hasWinner = true;
            }
        }
    }

    public void ResetGameManager()
    {
        foreach (PlayerStat p in playerStat)
        {
            p.HP = 100;
            p.score = 0;
        }

        timer = timerLimiter;

        Scene scene = SceneManager.GetActiveScene();
        // The map choice survives a reset only inside the GameContent scene; anywhere else it goes
        // back to Map1.
        if (scene.name != "GameContent")
        {
            maps = Maps.Map1;
        }

        hasWinner = false;
        Winner = PlayerRoster.Null;
        isPlaying = false;
    }

    public void StartPlay()
    {
        isPlayed = true;
        SceneManager.LoadScene(1);
    }

    public void StopPlay(int index)
    {
        isPlayed = false;
        SceneManager.LoadScene(index);
    }

    public void SelectMap(int index)
    {
        mapSelector.SetActive(true);
        SceneManager.LoadScene(index);
    }

    public void PlaySound(bool isPlaying)
    {
        if (isPlaying)
        {
            // This method only switches the matching source on. A map other than Map1 or Map2
            // activates nothing.
            switch (maps)
            {
                case Maps.Map1:
                    audioSource[0].gameObject.SetActive(true);
                    break;
                case Maps.Map2:
                    audioSource[1].gameObject.SetActive(true);
                    break;
            }
        }
    }
}
