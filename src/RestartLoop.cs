/*
 * Fires a list of UnityEvents one per timed step: the left arrow starts or stops the RestartEvents
 * cycle, and the right arrow the CleanStartEvents cycle. Both cycles share currentActionIndex,
 * which is not reset on stop, so a restarted cycle resumes where it left off. After the
 * gameCheckIntStart step, RocketSilosInitalized records whether TestNation has any rocket
 * capacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class RestartLoop : MonoBehaviour
{
    public List<UnityEvent> RestartEvents;
    public List<UnityEvent> CleanStartEvents;
    public int gameCheckIntStart;
    public float WaitTimeBetweenActions;

    private int currentActionIndex;
    public NationView TestNation;
    private bool startedL;
    private bool startedR;
    public List<bool> RocketSilosInitalized;

    void Awake()
    {
        RocketSilosInitalized = new();
    }

    private void Update()
    {
        if (!startedL && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            startedL = true;
            DoAction(currentActionIndex, RestartEvents, WaitTimeBetweenActions);
        }

        else if (startedL && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Debug.Log("Stop");
            startedL = false;
            // StopAllCoroutines ends every pending step of this component, including a cycle
            // started by the other arrow.
            StopAllCoroutines();
        }

        if (!startedR && Input.GetKeyDown(KeyCode.RightArrow))
        {
            startedR = true;
            DoAction(currentActionIndex, CleanStartEvents, WaitTimeBetweenActions);
        }

        else if (startedR && Input.GetKeyDown(KeyCode.RightArrow))
        {
            Debug.Log("Stop");
            startedR = false;
            StopAllCoroutines();
        }
    }

    public void DoAction(int index, List<UnityEvent> eActions, float delay)
    {
        StartCoroutine(DoActionRoutine(index, eActions, delay));
    }

    private IEnumerator DoActionRoutine(int index, List<UnityEvent> eActions, float delay)
    {
        // Scaled by timeScale so the wait lasts delay real seconds: delay 2 at timeScale 3 waits 6
        // scaled seconds, which is 2 real seconds.
        yield return new WaitForSeconds(delay * Time.timeScale);

        Debug.Log("Loop: " + currentActionIndex);

        eActions[index].Invoke();


        currentActionIndex++;

        // After the last event the index wraps to 0, and the next step is held back one extra
        // second.
        if (currentActionIndex >= eActions.Count)
        {
            currentActionIndex = 0;
            yield return new WaitForSeconds(1f * Time.timeScale);

        }

        // Compares the index just invoked, not the advanced counter, so the check runs after that
        // event.
        if (index == gameCheckIntStart)
        {
            yield return new WaitForSeconds(1f * Time.timeScale);

            if (TestNation.Model.Arsenal.MaxRocketCapacity > 0)
            {
                RocketSilosInitalized.Add(true);
            }
            else
            {
                RocketSilosInitalized.Add(false);
            }
        }

        // Each step schedules the next as a new coroutine, so the cycle runs until the coroutines
        // are stopped.
        DoAction(currentActionIndex, eActions, delay);
    }
}
