/*
 * On start, loads the scene at build index 1, but only when the active scene is named Startup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//this will load mainmenu Scene

public class LoadMainMenu : MonoBehaviour
{
    void Start()
    {
        if(SceneManager.GetActiveScene().name == "Startup")
        {
            SceneManager.LoadScene(1);
        }
    }
}
