/*
 * A freeze pickup that grows in over 0.25 s and then falls with the rings. It moves only in the
 * INGAME state and stays still while a freeze power is running. A ball hit collects it through
 * FadeOnDestroy, which reports its position to the in-game panel; reaching the end line removes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerFreeze : MonoBehaviour
{
    private float elapsedTime;
    private float moveSpeed;

    private UIManager uiManager;
    private GamePlayManager gamePlayManager;

    void Start()
    {
        uiManager = GameManager.instance.uiManager;
        gamePlayManager = GameManager.instance.gamePlayManager;

        // Uses the same speed the rings choose, so the pickup keeps pace with them.
        moveSpeed = gamePlayManager.isSlowDownRings ? Constant.ringSlowMoveSpeed : Constant.ringMoveSpeed;

        StartCoroutine(FadeOnSpawn());
    }

    void Update()
    {
        if(uiManager.curentState == UIState.INGAME)
        {
            // Stays still while the freeze power it grants is active, the same way the rings do.
            if(!gamePlayManager.isFreezePowerRun)
            {
                this.transform.Translate(Vector3.down * Time.deltaTime * moveSpeed);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D otherObj)
    {
        if(otherObj.tag == Constant.tagOfBall)
        {
            // A ball hit shrinks the pickup over 0.25 s and then counts it as collected; its
            // collider is off from the hit, so it is collected once. Reaching the end line removes
            // it without collecting.
            GetComponent<Collider2D>().enabled = false;
            StartCoroutine(FadeOnDestroy());
        }
        else if(otherObj.tag == Constant.tagOfEndLine)
        {
            Destroy(this.gameObject);
        }
    }


    /// <summary>
    /// One duration for both the grow-in and shrink-out animations, and the full pickup size.
    /// </summary>
    private float spawnTime = 0.25f;
    private Vector3 scaleSpawn = new Vector3(0.07f,0.07f,0.07f);

    IEnumerator FadeOnSpawn()
    {
        elapsedTime = 0f;

        while(elapsedTime < spawnTime)
        {
            // The Lerp factor climbs toward 1 but stops short of it, so the final assignment snaps
            // the scale to full. At 0.125 s the scale is 0.035.
            this.transform.localScale = Vector3.Lerp(Vector3.zero, scaleSpawn, elapsedTime /spawnTime);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        this.transform.localScale = scaleSpawn;
    }

    IEnumerator FadeOnDestroy()
    {
        elapsedTime = 0f;

        while (elapsedTime < spawnTime)
        {
            this.transform.localScale = Vector3.Lerp(scaleSpawn, Vector3.zero, elapsedTime / spawnTime);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        this.transform.localScale = Vector3.zero;
        // The in-game panel gets the world position for the collect effect before the object is
        // destroyed.
        GameManager.instance.uiManager.panelInGame.FreezeIconCollect(this.transform.position);
        Destroy(this.gameObject);
    }
}
