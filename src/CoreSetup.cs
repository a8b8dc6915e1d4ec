/*
 * A setup holding core data and attachment setups, filled from a sample or from defaults.
 */
using System.Collections.Generic;

public interface CoreSetup
{
	CoreData CoreMemberData {get;set;}
	List<AttachmentSetup> AttachmentSetupData {get;}
	
	void InitWithData(	CoreSetup	sampleData);
	void DefaultInit();
	int AttachmentCount{get;}
}
