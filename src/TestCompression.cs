/*
 * A component whose Start and Update bodies are empty, so attaching it has no effect.
 */
using UnityEngine;

public class TestCompression : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
