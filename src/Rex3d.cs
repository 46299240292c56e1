/*
 * On waking, it sets GamePlayBH's static flags marking a boss to instantiate and a boss ready to
 * appear.
 */
using UnityEngine;

public class Rex3d : MonoBehaviour {

    //singleton
    GameManager gm;
    public float timeRugido;
    public float timeAttack;
    
    void Awake()
    {
        gm = GameManager.Instance;
        GamePlayBH.bossToInstantiate = true;
        GamePlayBH.bossReadyToAppear = true;
    }
}
