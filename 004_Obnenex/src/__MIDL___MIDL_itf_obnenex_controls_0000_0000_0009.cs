namespace Obnenex {
	// Summary:
	//     Recording modes
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0009 {
		// Summary:
		//     Not recording
		rmNotRecording = 0,
		//
		// Summary:
		//     Recording
		rmRecording = 1,
		//
		// Summary:
		//     Recording with precapture
		rmRecordingWithPrecapture = 2,
	}
}
