// A plain stand-in for the Unity engine: placeholder until the stand-in lands.
