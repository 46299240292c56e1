/*
 * In challenge mode, spawns one item at a time at random intervals. Start copies GameManager's id
 * list into a pool and maps each prefab to the integer parsed from its name. It then starts a
 * coroutine that waits 15 to 29 s, draws an id from the pool, and instantiates that item into
 * GamePlayBH.currentPUD if the game is in Play. It also plays a distractor sound for ids below 10
 * and a power-up sound otherwise. Drawn ids leave the pool, which is refilled once empty, and id
 * 14 is spawned at most once per component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
[System.Serializable]
public class Objetos
{
    public string nombre;
    public GameObject objeto;
}
public class ItemsBH : MonoBehaviour
{
    // the items are assigned in the Inspector, inside Unity;
    // each item's name is its numeric id

    #region  vars

    public GameObject[] items;

    /// <summary>
    /// Keyed by the number in each prefab's name, so a name that is not an integer throws in
    /// int.Parse, and two prefabs with the same name throw in Dictionary.Add.
    /// </summary>
    private Dictionary<int, GameObject> itemObjects = new Dictionary<int, GameObject>();
    private float periodoPU;
    /// <summary>
    /// Draw pool without replacement; each pass through the id list gives every entry one draw
    /// before refilling.
    /// </summary>
    private List<int> currentPU = new List<int>();
    private bool vidaExtraDada;

    #endregion


    void Start()
    {
        // Outside challenge mode nothing is built and no coroutine starts.
        if(GameManager.instance.isChallenge == false){ return; }

        

        foreach (int item in GameManager.Instance.itemsDistOrPu)
       {           
           currentPU.Add(item);
       }

       foreach (GameObject item in items)
       {
           itemObjects.Add(int.Parse(item.name), item);
       }

       // The integer overload excludes the upper bound, so the wait is a whole 15 to 29 seconds.
       periodoPU = Random.Range(15, 30);
       StartCoroutine(InstantiateItem());
    }

    IEnumerator InstantiateItem(){
        yield return new WaitForSeconds(periodoPU);
        
        int i = Random.Range(0, currentPU.Count);
        if(GameManager.instance.gameState == GameState.Play){

            // Id 14 spawns only the first time it is drawn; later draws of 14 spawn nothing.
            if(currentPU[i] == 14){
            if(vidaExtraDada == false){
                vidaExtraDada = true;
                Singleton<GamePlayBH>.instance.currentPUD = GameObject.Instantiate(itemObjects[currentPU[i]]);
                if(currentPU[i] < 10){
                    AudioController.Play(Settings.listAudios[AUDIOS.DISTRACTOR]);
                }else{
                    AudioController.Play(Settings.listAudios[AUDIOS.POWERUP]);
                }
            }  
            }else{
                Singleton<GamePlayBH>.instance.currentPUD = GameObject.Instantiate(itemObjects[currentPU[i]]);
                if(currentPU[i] < 10){
                    AudioController.Play(Settings.listAudios[AUDIOS.DISTRACTOR]);
                }else{
                    AudioController.Play(Settings.listAudios[AUDIOS.POWERUP]);
                }
            }          
        }
        // The drawn id is removed even when nothing spawned because the state was not Play or 14
        // was already given, so that draw is used up.
        currentPU.RemoveAt(i);
        periodoPU = Random.Range(15, 30);
        // Either way the coroutine restarts itself, so spawning continues for the object's
        // lifetime, refilling the pool from GameManager when it runs dry.
        if(currentPU.Count > 0){
            StartCoroutine(InstantiateItem());
        }else{
            foreach (int item in GameManager.Instance.itemsDistOrPu)
            {           
                currentPU.Add(item);
            }
            StartCoroutine(InstantiateItem());
        }
    }    
}
