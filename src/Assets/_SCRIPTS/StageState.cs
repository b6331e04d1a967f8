// The stage states InitSaveGame writes under "<stage>State". The planet reads the same key as
// PlanetStageIcon.EStageStatus, so each value is the one of that enum it stands for.
public enum StageState
{
	STAGE_STATE_VOID				= 0,	// EStageStatus.STAGE_STATE_HIDE
	STAGE_STATE_UNLOCKED_CURRENT	= 2,	// EStageStatus.STAGE_STATE_AVAILABLE
}
