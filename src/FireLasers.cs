/*
 * While enabled, spawns a laser every fireRate seconds at this object's position, using the
 * prefab's own rotation; SetLaserType picks the line laser. Each run of FireAway waits, fires and
 * then starts itself again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireLasers : MonoBehaviour
{
    GameObject laser;
    [SerializeField] float fireRate;
    [SerializeField] GameObject lineLaser;
    [SerializeField] GameObject arcLaser;
    [SerializeField] GameObject bigArcLaser;

    void Awake()
    {
        SetLaserType();
    }

    void OnEnable()
    {
        StartCoroutine("FireAway");
    }

    void OnDisable()
    {
        StopCoroutine("FireAway");
    }

    IEnumerator FireAway()
    {
        yield return new WaitForSeconds(fireRate);
        Instantiate(laser, transform.position, laser.transform.rotation);
        // Because each link of the chain is started by name, StopCoroutine with the same name in
        // OnDisable can stop whichever link is waiting.
        StartCoroutine("FireAway");
    }

    void SetLaserType()
    {
        laser = lineLaser;
    }
}
