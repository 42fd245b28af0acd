/*
 * Removes a finished particle effect: a coroutine started on every enable checks each half second
 * and, once the system and its children stop being alive, deactivates or destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SfxAutoDestroy : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }
    IEnumerator CheckIfAlive ()
    {
        ParticleSystem ps = this.GetComponent<ParticleSystem>();

        while(ps!=null)
        {
            yield return new WaitForSeconds(0.5f);
            if(!ps.IsAlive(true))
              {
                    // Deactivation allows reuse; re-enabling restarts the check.
                    if(OnlyDeactivate)
                    {
                    this.gameObject.SetActive(false);
                    break;
                    
                    }
                else
                    Destroy(this.gameObject);
                break;
              }
        }
    }
}
