/*
 * Lets a horizontal slider set the playback speed of a neuron image sequence. After loading, both
 * window paths are resolved, the slider's change and show handlers are attached, and the slider is
 * set to 50. It is set back to 50 every time its window is shown. Each change sets the sequence's
 * framerate from the slider value after the bounds in ReadUserChoice.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using CyleTia;

public class Osmosis_NeuronsGuidePage : CyleTia.Case.Page {
	
	public WindowPath Slider = new WindowPath ();
	public WindowPath NeuronImageSequence = new WindowPath ();
	
	public Osmosis_NeuronsGuidePage():base("Osmosis_NeuronsGuidePage",
		"Project/Guide_Osmosis/Resources/Layouts//7c646648_Layout.xml",
		"Project/Guide_Osmosis/Resources/Text//7c646648_MainText.xml",
		"Project/Guide_Osmosis/Resources/Text//7c646648_EtcText.xml"){
		
	}
	
	public Osmosis_NeuronsGuidePage(string name, string defaultLayout, string defaultMainText, string defaultEtcText) :base(name, defaultLayout, defaultMainText, defaultEtcText){
		
	}
	
	override protected void doneLoading(){		
		base.doneLoading();
		ResolveWindowPaths ();
		RegisterEvents ();
		setSliderInitialValue ();
	}
	
	private void RegisterEvents(){
		if (Slider.getWindow<cuiSliderHorizontal>() == null) {
			Debug.LogError ("The slider is null. Check to see that the Slider path has been set in the ProjectEditor panel. Also check that the window type is cuiSliderHorizontal.");
		} else {
			Slider.getWindow<cuiSliderHorizontal>().onSliderValueChange += ReadUserChoice;
			// Resets the slider on each show, so a returning user starts from the midpoint rather
			// than the last setting.
			Slider.Window.onWindowShowTrue += Slider_OnWindowShowTrue;
			Debug.Log("Slider event registered.");
		}
	}
	
	private void Slider_OnWindowShowTrue (cuiWindow sender){
		setSliderInitialValue ();
	}
	
	protected void setSliderInitialValue (){
		Slider.getWindow<cuiSlider>().SliderValue = 50;
	}
	private void ReadUserChoice (cuiSlider sender, float val){
		if (NeuronImageSequence.getWindow<cuiImageSequenceWindow>() == null) {
			Debug.LogError ("The NeuronImageSequence is null. Check to see that its path has been set in the ProjectEditor panel. Also check that the window type is cuiImageSequenceWindow.");
		} else {
			// Values under 10 rise to 10 and values over 90 jump to 150, while 10 to 90 pass
			// unchanged: 5 gives 10, 40 gives 40, 95 gives 150.
			if (val < 10){ 
				val = 10;
			} else if (val > 90){
				val = 150;
			}
			NeuronImageSequence.getWindow<cuiImageSequenceWindow>().Framerate = val;
		}
	}
	
	/// <summary>
	/// Must run before RegisterEvents and setSliderInitialValue, which read windows through these
	/// paths.
	/// </summary>
	private void ResolveWindowPaths() {
		Slider.resolve (WindowPathResolverDel);
		NeuronImageSequence.resolve (WindowPathResolverDel);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
