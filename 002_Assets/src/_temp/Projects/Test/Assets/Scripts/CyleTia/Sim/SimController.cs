/*
 * Shows a Sim inside a shared static SimView. load creates the view, attaches its window and hides
 * it; open then starts the gotoSim coroutine twice, first for the Sim and then for one of its
 * SimUX objects. The Sim pass waits for the first scene to load, records the view UID, fires
 * OnSimChange and opens every scene in its first state. Each scene's state load then hands its
 * camera to the SimUX at the same index. Dispose detaches and disposes the view, then disposes the
 * Sim.
 */
using Castle.Utilities;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

namespace CyleTia
{
		namespace Sim
		{
				using System;
		
				public class SimController : ModuleController
				{
						public delegate void SimControllerEvent (object sender, EventArgs args);
			
						/// <summary>
						/// Every constructed controller registers here, and Dispose removes it.
						/// </summary>
						public static List<SimController> inst = new List<SimController> ();
						public static SimView simView = null;
						/// <summary>
						/// The view this instance created, kept so Dispose can dispose its own view
						/// even after another instance replaced the static simView.
						/// </summary>
						private SimView loadedView = null;
						
						public event SimControllerEvent OnSimChange;
						
						public Sim CurrentSim;
			
						public SimController (Sim sim, Castle.cuiWindowManagerMulti_Unity3DOrtho mgr)
								: base (mgr)
						{
								CurrentSim = sim;
				
								inst.Add (this);
						}

						public override void load ()
						{
								Debug.Log ("Loaded: " + CurrentSim.ToString ());
								simView = new SimpleSimView ();
								loadedView = simView;
								simView.Sim = CurrentSim;
				
								mgr.getTopWindow ().insertSubWindowAt (simView.TopWindow, 0);

								
								close ();
						}

						public override void Dispose ()
						{
								if (loadedView != null) {
										loadedView.TopWindow.Parent = null;
								
										loadedView.Dispose ();
										// The static field is cleared only if no other instance
										// has replaced it since.
										if (simView == loadedView)
												simView = null;
										loadedView = null;
								}
								
								CurrentSim.Dispose ();
								CurrentSim = null;	
				
								inst.Remove (this);
						}

						public override void open ()
						{
								simView.TopWindow.Show = true;

								// Uses the SimUX stored as CurrentSimID, or the first one when
								// that UID isn't found; nothing starts when the Sim has no SimUX.
								if (CurrentSim.SimUXs.Count > 0) {
										SimUX s;
					
										if (CurrentSim.tryGetSimUXByUID (CurrentSim.CurrentSimID, out s)) {
												CoroutineManager.get ().startCoroutine (gotoSim, CurrentSim);
												CoroutineManager.get ().startCoroutine (gotoSim, s);
										} else {
												Debug.Log ("Coudn't find Sim.Sim UID to load on start. Loading first Sim.");
												CoroutineManager.get ().startCoroutine (gotoSim, CurrentSim);
												CoroutineManager.get ().startCoroutine (gotoSim, CurrentSim.SimUXs [0]);
										}
								}
						}

						public override void close ()
						{
								simView.TopWindow.Show = false;
								
								Debug.Log ("Close Sim");
						}

						/// <summary>
						/// param picks the branch by type: a Sim or subclass is shown and its
						/// scenes opened, and a SimUX or subclass has its window added to the view.
						/// </summary>
						System.Collections.IEnumerator gotoSim (CoroutineAgentInterface sender, object param = null)
						{
								if (param.GetType () == typeof(Sim) || param.GetType ().IsSubclassOf (typeof(Sim))) {
										Sim s = (Sim)param;
					
										if (simView.Sim != s) {
						
												simView.Sim = s;
						
												if (s != null) {
														while (!simView.Sim.SimScenes [0].IsLoaded) {
																Debug.Log ("Loaded");
																yield return null;					
														}

														CurrentSim.CurrentSimID = simView.UID;
							
														//sub any tracking that would wish to be aware of the Activity changing
														if (OnSimChange != null)
																OnSimChange (this, new EventArgs ());
												}
										}
					

					
										foreach (SimScene scene in s.SimScenes) {
												// Removing before adding keeps exactly one handler
												// per scene even when the same Sim is shown again.
												scene.OnStateLoad -= assignCameraGameObject;
												scene.OnStateLoad += assignCameraGameObject;
												scene.OpenSim ();
												// Each scene starts in its first state, at index 0.
												scene.Load (scene.SimStates [0].Name);
												scene.Show = true;
										}
								}
				
								else if (param.GetType () == typeof(SimUX) || param.GetType ().IsSubclassOf (typeof(SimUX))) {
										UnityEngine.Debug.Log ("SimUX");
										SimUX s = (SimUX)param;
				
					
					
										//Set the CurrentSimUX view as the main window of the sim display
										simView.TopWindow.addSubWindow (s.TopWindow);
					
					
										//inform the state of the new simux view (so it can persist it)
										CurrentSim.CurrentSimUX = s.UID;
								}
						}
			
						/// <summary>
						/// Pairs scenes and SimUXs by position, so scene 2 of the Sim drives SimUX
						/// 2. That SimUX's window must be a cuiCameraWindow to receive the scene
						/// camera, and it is started after the camera and scene are set.
						/// </summary>
						void assignCameraGameObject (SimScene sender, SimState state)
						{
				
								UnityEngine.Camera c = sender.CameraGameObject.GetComponent<UnityEngine.Camera> ();
				
								UnityEngine.Debug.Log ("Assign Camera: " + c.name);

								(simView.Sim.SimUXs [simView.Sim.SimScenes.IndexOf (sender)].TopWindow as Castle.cuiCameraWindow).Camera = c;
				
								simView.Sim.SimUXs [simView.Sim.SimScenes.IndexOf (sender)].scene = sender;
								
								simView.Sim.SimUXs [simView.Sim.SimScenes.IndexOf (sender)].start ();
						}
				}
		}
}
