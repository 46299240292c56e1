/*
 * Handles a collectible coin. When it touches the player's head, it plays a pickup sound, lights
 * the next pair of coin icons and adds to the static coin value. It then moves the shared
 * Coin_Bling particle effect to its own position, plays it and destroys itself. Coins that hit
 * floorC are destroyed after 0.2 s. Any GameManager state change other than Play or Pause destroys
 * the coin.
 */
using System.Collections;
using UnityEngine;

public class CoinBH:MonoBehaviour {

    private GameManager gm;
    public static GameObject goCoinBling;

    void Awake()
    {
        gm = GameManager.Instance;
        gm.handler += Gm_handler;

        // The effect object is static and shared by all coins; Update retries the lookup every
        // frame until it is found.
        goCoinBling = GameObject.Find("Coin_Bling");
    }

    void Update()
    {
        if (goCoinBling)
        {
            return;
        }

        Debug.Log("buscando....");
        goCoinBling = GameObject.Find("Coin_Bling");
    }

    private void Gm_handler(GameState state)
    {
        if (state == GameState.Play || state == GameState.Pause)
        {
            return;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.CompareTag("HeadPlayer"))
        {
            AudioController.Play(Settings.listAudios[AUDIOS.PICKUPCOIN]);


            // Only the first three pickups update icons and score. Icons i and i+3 are lit
            // together, so the second coin enables indices 1 and 4.
            if (GamePlayBH.instance.coinNumberIcon < 3)
            {
                GamePlayBH.instance.coinsIcon[GamePlayBH.instance.coinNumberIcon].SetActive(true);
                GamePlayBH.instance.coinsIcon[GamePlayBH.instance.coinNumberIcon + 3].SetActive(true);
                GamePlayBH.instance.coinNumberIcon++;

                if (gm.isInfinite)
                {
                    GamePlayBH.coinValue = GamePlayBH.coinValue + GamePlayBH.instance.multiplicadorCoinsInfinite;
                }
                else
                {
                    GamePlayBH.instance.multiplicadorCoins++;
                    GamePlayBH.coinValue = GamePlayBH.coinValue + GamePlayBH.instance.multiplicadorCoins;
                }
            }


            goCoinBling.transform.position = this.transform.position;
            goCoinBling.GetComponentInChildren<ParticleSystem>().Play();
            Destroy(this.gameObject);
        }

        


         if (other.collider.name == "floorC")
        {
            StartCoroutine(fallCoin());
        }
    }

    IEnumerator fallCoin()
    {
        yield return new WaitForSeconds(.2f);
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        gm.handler -= Gm_handler;
    }
}
