/*
 * Tells GCLoadTestHandlerAndroid that loading has finished once the first frame has rendered, and
 * can quit the application for load automation.
 */
using System.Collections;
using UnityEngine;

public class SceneLoadedDetection : MonoBehaviour
{
    private void Start()
    {
		StartCoroutine(loading_coroutine());
    }

    private IEnumerator loading_coroutine()
    {
        // Waits until the end of the first frame so the scene has rendered before loading is
        // reported.
        yield return new WaitForEndOfFrame();
        GCLoadTestHandlerAndroid.finished_loading();
    }

    public void load_automation_shut_down()
    {
        Application.Quit();
    }
}
