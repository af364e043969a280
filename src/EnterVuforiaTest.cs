/*
 * Loads a scene by name, replacing the current one, when LoadTargetScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnterVuforiaTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void LoadTargetScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
