/*
 * Forwards every Unity GUI pass to the Reporter on the same GameObject: Awake finds and caches it
 * once, and OnGUI calls its OnGUIDraw, so Reporter must be attached before Awake runs.
 */
using UnityEngine;


/// <summary>
/// Draws GUI based on Reporter script, attach this to the same GameObject and Reporter is attached.
/// </summary>
public class ReporterGUI : MonoBehaviour {
    //Our custom Reporter script
    Reporter reporter;

    void Awake(){
        //Get that script
        reporter = gameObject.GetComponent<Reporter> ();
    }

    //This function is here to draw,change here to change how information are shown.
    //You can just get rid of this function and create you own to decide how to show information.
    void OnGUI(){
       reporter.OnGUIDraw ();
    }
}
