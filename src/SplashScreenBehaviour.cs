/*
 * Boot scene: caps the frame rate at 60, loads saved data and sets a static flag marking that the
 * game came through the splash, then loads MainScene after half a second of scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenBehaviour : MonoBehaviour
{
    #region Variables
    public static bool isFromSplashscreen = false;
    #endregion

    #region BuiltInMethods
    private IEnumerator Start()
    {
        Application.targetFrameRate = 60;
        DataController.RetrieveData();
        isFromSplashscreen = true;

        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene("MainScene");
    }
    #endregion
}
