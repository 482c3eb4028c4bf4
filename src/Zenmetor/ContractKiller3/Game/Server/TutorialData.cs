/*
 * Stores the current tutorial step as the name of a Step member and parses it back on each query.
 * The saved text therefore depends on the Step member names.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class TutorialData 
    {
        public string CurrentStep;

		public void SetCurrentStep(Step step)
        {
            CurrentStep = step.ToString();
        }

        public Step GetCurrentStep()
        {
            // Enum.Parse throws if CurrentStep is null or not a Step name. GameVersionUtils
            // catches that exception and treats the tutorial as unfinished.
            return (Step)Enum.Parse(typeof(Step), CurrentStep);
        }

        public Boolean InProgress() {
            // Every step except Completed counts as in progress, including Invalid and Complete.
            return GetCurrentStep() != Step.Completed;
        }

		public bool PVPIsFree()
		{
			Step currentStep = GetCurrentStep();
			if(currentStep == Step.PVP)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Renaming a member breaks parsing of saves that hold the old name. Reordering members
        /// only changes their numeric values, which this class does not store.
        /// </summary>
        public enum Step 
        {
			Invalid,
			Interim,// Мнимый обучающий шаг.
			Start,
		    Mission_001,
		    After_Mission_001,
		    After_Mission_001_WithAssault,
		    Mission_002,
		    After_Mission_002,
		    Mission_003,
		    After_Mission_003,
		    After_Mission_003_WithUpgrade,
		    Mission_004,
		    Wait_For_Mission_005,
		    Mission_005,
		    Until_After_Mission_006,
		    After_Mission_006,
		    Mission_1001,
		    WaitForSomeMissions,
		    Cheat_BeforePVP,

		    PVP,        
		    Base,            
		    BaseWithUpgrade,     
		    Collect,             
		    Cheat_All,           
		    Complete,    
			Completed
		}
    }
}
