[System.Serializable]
public enum TREATMENT_STATE {
	 INIT
	,SALINE_VIDEO
	,UPDATE_VALUES
	,END_STATE
	
	//put this guy here to protect against accidents
	//always place new enums above me
	, NULL
};

[System.Serializable]
public enum ISOTONIC_STATE {
	 NULL
	,BEGIN
	,UPDATE
	,END
};

[System.Serializable]
public enum HYPERTONIC_STATE {
	 NULL
	,BEGIN
	,UPDATE
	,END
};

[System.Serializable]
public enum HYPOTONIC_STATE {
	 NULL
	,BEGIN
	,UPDATE
	,END
};

[System.Serializable]
public enum EPILEPSY_STATE {
	 NULL
	,BEGIN
	,UPDATE
	,END
};

[System.Serializable]
public enum PLAY_STATE {
	 PLAY
	,PAUSE
	,STOP
};

public interface TreatmentScript{
	
	//standard functions for selectable treatmentPieces
	void begin();
	void applyTreatment();
	void gotoEnd();
	void resetValues();
	void setInactive();
	
	//standard functions for 3d gameobjects to get feedback from the sim
	float get_matrixNa();
	float get_matrixPres();
	float get_bloodNa();
	float get_bloodPres();
	float get_neuronRate();
	float get_netwater();
}
