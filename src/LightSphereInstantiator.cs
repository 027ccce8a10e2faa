using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Spawns a flying light sphere at this transform on WPRoute and re-summons the same one on later
/// calls.
/// </summary>
public class LightSphereInstantiator : MonoBehaviour {

    public GameObject SphereLightPrefab;
    public string WPRoute = string.Empty;
    public int LS_ID;

    public GameObject sL;
    public FlyingPatroler sL_patroler;

    void Start(){
        // LS_ID is the first run of digits in WPRoute, e.g. "Route12b" gives 12. WPRoute must
        // contain at least one digit.
        LS_ID = int.Parse(Regex.Match(WPRoute,@"\d+").Value);

        if (SphereLightPrefab == null)
        {
            Debug.LogError("LightSphereInstantiator: SphereLightPrefab not assigned!!");
            Debug.Break();
        }
    }

    /// <summary>
    /// Unlike GetSphereLight, this does not check for null, so it needs a light that has already
    /// been instantiated.
    /// </summary>
    public Vector3 GetPosition() {
        return sL_patroler.enemyLight.transform.position;
    }

    public GameObject GetSphereLight(){
        if(sL_patroler == null){
            return null;
        }

        if(sL_patroler.enemyLight == null){
            return null;
        }

        return sL_patroler.enemyLight.gameObject;
    }

    public FlyingPatroler GetFlightPatroller() {
        return sL_patroler;
    }

    public int GetID() {
        return LS_ID;
    }

    public void SetLightTarget(Vector3 pos, float waitTimeAfterReach) {
        sL_patroler.SetTarget(pos, true, waitTimeAfterReach);
    }

    private void InstantiateLight() {
        //if multi, master => instant+sync to others
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            // PhotonNetwork.Instantiate loads the prefab by name. The other clients then get
            // InitSLRPC to set up their copy.
            sL = PhotonNetwork.Instantiate(SphereLightPrefab.name, transform.position, transform.rotation, 0);
            sL.GetComponent<PhotonView>().RPC("InitSLRPC", PhotonTargets.Others);
        }
        else
        {
            //elsewhere => instant normally
            sL = Instantiate(SphereLightPrefab);
        }

        sL_patroler = sL.GetComponentInChildren<FlyingPatroler>();
        // The enemy light is a plain local Instantiate on every path, separate from the networked
        // sphere.
        GameObject newEnemyLight = Instantiate(sL_patroler.enemyLightPrefab);
        sL_patroler.enemyLight = newEnemyLight.GetComponent<EnemyLight>();
        sL_patroler.enemyLight.exploderLight = true;
        // The flags are set before Init so that Init sees them.
        sL_patroler.enemyLight.isReseteable = false;//no need for resets
        sL_patroler.enemyLight.Init();
        sL_patroler.WRoute = WPRoute;

        sL_patroler.enemyLight.transform.position = transform.position;
        sL_patroler.enemyLight.transform.rotation = transform.rotation;
        sL_patroler.transform.position = transform.position;
        sL_patroler.transform.rotation = transform.rotation;

        if(MonoSingleton<GameManager>.instance.GetIsMultiplayer()){
            // In multiplayer the light reports through the patroller's PhotonView.
            sL_patroler.enemyLight.flyingPatrolerView = sL_patroler.pView;
        }
    }

    /// <summary>
    /// Summons only on the master or offline. Non-masters get their sphere through the RPCs.
    /// </summary>
    public void InvokeLightSphere(){
        //if it's multi non master => this comes from syncs
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;//done by the RPC
        }

        //if we need to instantiate the light for the first time
        if (sL == null)
        {
            InstantiateLight();
        }
        else{
            //if the parent is off, reactivate it
            if(!sL_patroler.transform.parent.gameObject.activeInHierarchy){
                // The parent is reactivated first so the light and patroller below it become
                // active in the hierarchy.
                sL_patroler.transform.parent.gameObject.SetActive(true);
            }

            //if light is off, reactivate it
            if(!sL_patroler.enemyLight.gameObject.activeInHierarchy){
                sL_patroler.enemyLight.gameObject.SetActive(true);
            }

            //move light and patroller back to this spot
            sL_patroler.enemyLight.transform.position = transform.position;
            sL_patroler.enemyLight.transform.rotation = transform.rotation;
            sL_patroler.transform.position = transform.position;
            sL_patroler.transform.rotation = transform.rotation;
            // The light is re-initialised after it is moved back, so it starts from this spot.
            sL_patroler.enemyLight.Init();

            if(MonoSingleton<GameManager>.instance.MultiAndMaster()){
                //if multi, master => also reinit the light in the other devices
                sL_patroler.pView.RPC("ReInitRPC", PhotonTargets.Others);
            }
        }
        
        //actually start the object's navigation and basic parameters
        sL_patroler.Init();
        sL_patroler.SetStateToGoingToTarget(transform.position, 2);
    }

    /// <summary>
    /// Does nothing before the first summon.
    /// </summary>
    public void DeactivateLightSphere(bool force = false){
        if(sL != null){
            sL_patroler.SetStateToDisabled(true);
        }
    }
}
