/*
 * On start, registers a debug metrics writer named after the current project's game with
 * cmManager.
 */
using UnityEngine;
using Castle;
using Castle.SableAPIv2;

public class DebugMetricLogger : MonoBehaviour
{
    cmWriter_Debug debug;

    void Start()
    {
        debug = new cmWriter_Debug(CyleTia.EditorProjectController.CurrentProject.sable_game_name);
        cmManager.AddWriter(debug);
    }

    void Update()
    {

    }
}
