/*
 * Rocks the object about its Z axis in bursts: a coroutine sweeps the rotation along a sine wave
 * for wiggleXtimes full cycles, shrinking the amplitude by easeMultiplier after each, then waits
 * wigglePauseInterval and starts itself again. shouldWiggle is the requested state and wiggle the
 * running state; Update reconciles the two each frame, starting the coroutine by name or stopping
 * it and resetting the rotation. Starting it by name is what lets StopCoroutine("LoopRotation")
 * end it.
 */
using HutongGames.PlayMaker;
using Holoville.HOTween;
using HutongGames.PlayMaker.Actions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Wiggler : MonoBehaviour {
    private bool shouldWiggle;

    [SerializeField]
    private bool wiggle;  //if currently wiggling

    [SerializeField]
    private bool delayFirst;
    [SerializeField]
    private int wiggleXtimes = 4;  //# of wiggles to do each time it wiggles
    [SerializeField]
    private float wigglePauseInterval = 2; // wiggle x times then pause every y seconds
    [SerializeField]
    private float rotateAngleMag = 45; // max angle to rotate to
    [SerializeField]
    private double speed = 20.0; // the higher the speed, the faster it wiggles
    [SerializeField]
    private float easeMultiplier = 0.5f; // determines rotation angle mag damp-down rate after each swing

    private IEnumerator LoopRotation() {
        if (delayFirst) {
            yield return new WaitForSeconds(wigglePauseInterval);
        }

        wiggle = true;
        int wiggleCount = 0; //number of full wiggles that has been done
        double timePassed = 0;
        // Rotation is forced to identity, so any rotation the object had beforehand is discarded.
        transform.rotation = Quaternion.identity;
        float rotateAngleMagTemp = rotateAngleMag;

        while (wiggleCount < wiggleXtimes) {
            float newZRot = 0;
            int tickCount = 0; //number of ticks that has elapsed
            // One cycle spans 2π of timePassed, so at speed 20 it lasts about 0.31 s. With the
            // defaults the four cycles peak at 45, 22.5, 11.25 and 5.625 degrees.
            while (timePassed < Mathf.PI * 2) {
                yield return new WaitForEndOfFrame();

                newZRot = rotateAngleMagTemp * Mathf.Sin((float)timePassed); // rotate according to sine
                transform.rotation = Quaternion.Euler(0, 0, newZRot);
                timePassed += Time.deltaTime * speed;
                tickCount++;
            }

            transform.rotation = Quaternion.identity; //reset rotation
            wiggleCount++;
            timePassed = 0;
            rotateAngleMagTemp *= easeMultiplier;
        }

        transform.rotation = Quaternion.identity;

        // delayFirst moves the pause to before the burst instead of after it, so each loop pauses
        // once either way.
        if (!delayFirst) {
            yield return new WaitForSeconds(wigglePauseInterval);
        }

        // Clearing wiggle ends the chain here even if the coroutine was not stopped directly.
        if (wiggle && gameObject.activeInHierarchy && enabled) { 
            StartCoroutine("LoopRotation");
        }
    }

    public bool IsWiggling() {
        return wiggle;
    }

    public void StartWiggle() {
        shouldWiggle = true;
        if (!wiggle && gameObject.activeInHierarchy && enabled) {
            wiggle = true;  
            StartCoroutine("LoopRotation");
        }
    }

    void Update() {
        if (shouldWiggle) {
            if (!wiggle && gameObject.activeInHierarchy && enabled) {
                wiggle = true;
                StartCoroutine("LoopRotation");
            }
        } else {
            if (wiggle) {
                transform.rotation = Quaternion.identity;
                StopCoroutine("LoopRotation");
                wiggle = false;
            }
        }

    }

    /// <summary>
    /// Clearing shouldWiggle also keeps Update from starting the coroutine again.
    /// </summary>
    public void StopWiggle() {
        shouldWiggle = false;
        transform.rotation = Quaternion.identity;
        if (enabled) {
            StopCoroutine("LoopRotation");
            wiggle = false;
        }
    }

    public void OnDisable() {
        StopWiggle();
        transform.rotation = Quaternion.identity;
	}

    void Awake() {
        if (wiggle && gameObject.activeInHierarchy && enabled) { 
            StartCoroutine(LoopRotation());
        }
    }
}
