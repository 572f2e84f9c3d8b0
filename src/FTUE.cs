/*
 * Tracks which tutorial steps the player has completed, saves them as step names under
 * "completed", and reports tutorial stats. StepDependencies forms a dependency graph. A step is
 * ready once all its dependencies are done, and marking a step complete by default also marks
 * everything it depends on, recursively. Changes made through the public methods mark the
 * component dirty and fire CompletedStepsChanged so listeners can refresh. Disabled makes every
 * step read as complete and none as ready.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using AmplitudeNS.MiniJSON;

public class FTUE : GameSerializableComponent
{
	public override string SerializationKey { get { return "ftue"; } }

	public FTUE()
	{
        CompletedSteps = new List<FTUEStep>();
		// An empty handler is subscribed up front so CompletedStepsChanged can be invoked without
		// a null check.
		CompletedStepsChanged += delegate() {};
	}

	public List<FTUEStep> CompletedSteps { get; private set; }
	public Action CompletedStepsChanged { get; set; }
    public bool Disabled;

    public override Dictionary<string, object> Serialize()
	{
		// Steps are stored by enum name, which LoadFromDictionary parses back.
		return new Dictionary<string, object>()
		{
			{ "completed", new List<string>(CompletedSteps.Select(x => x.ToString())) }
		};
	}

	public override void Deserialize(Dictionary<string, object> serialized)
	{
		this.LoadFromDictionary(serialized);
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		// Only version "1.0" data is migrated. The old "ftue" save key is parsed as JSON, loaded
		// if it is a dictionary, and then deleted so the migration does not run again.
		if (version == "1.0")
		{
			// Migrate from old version of things
			if (SaveData.HasKey("ftue"))
			{
                var deserialized = Json.Deserialize(SaveData.GetString("ftue", string.Empty, version)) as Dictionary<string, object>;

                if (deserialized != null)
                    this.LoadFromDictionary(deserialized);

				SaveData.DeleteKey("ftue");
			}
		}
	}

	public void ClearCompletedSteps()
	{
        if (this.CompletedSteps == null)
        {
            CompletedSteps = new List<FTUEStep>();
        }
        else
        {
		    this.CompletedSteps.Clear();
        }

		MarkDirty();
		CompletedStepsChanged();
	}

	public bool StepIsComplete(FTUEStep step)
	{
        // A null list reads as incomplete even when Disabled.
        return (this.CompletedSteps != null && (Disabled || this.CompletedSteps.Contains(step)));
	}

    public bool StepIsReady(FTUEStep step)
    {
        if (Disabled)
            return false;

        // A step that is already complete is not ready, and a step with no dependency entry is
        // ready as soon as it is incomplete. For example, if B depends on A, B becomes ready only
        // once A is in CompletedSteps.
        if (!this.CompletedSteps.Contains(step))
        {
            IEnumerable<FTUEStep> dependencies = this.GetDependencies(step);

            if (dependencies != null)
            {
                foreach (FTUEStep dependency in dependencies)
                {
                    if (!this.CompletedSteps.Contains(dependency))
                        return false;
                }
            }

            return true;
        }

        return false;
    }

	public void MarkAsComplete(FTUEStep step, bool markDependencies = true)
	{
		// If the step is already complete, nothing happens: no change event fires and its
		// dependencies are not filled in.
		if (!this.CompletedSteps.Contains(step))
		{
			if(markDependencies)
			{
				MarkAsCompleteRecursive(step);
			}
			else
			{
				this.CompletedSteps.Add(step);
			}

			MarkDirty();
			CompletedStepsChanged();
		}
	}

	public void MarkAsIncomplete(FTUEStep step)
	{
		// Fires the change event even if the step was not in the list, and steps that depend on it
		// stay complete.
		this.CompletedSteps.Remove(step);

		MarkDirty();
		CompletedStepsChanged();
	}

	/// <summary>
	/// Checks StatMappings in order and reports through the first mapping whose constraints all
	/// hold and which has an entry for key. Mappings with no constraints are skipped, and
	/// DefaultStatMapping is tried only if no mapping reported.
	/// </summary>
	public void RecordStat(string key)
	{
        foreach(var mapping in StatMappings)
        {
            if (mapping.Constraints.Length > 0)
            {
                if (mapping.Constraints.All(x => x.IsMet))
                {
                    var entry = mapping.Entries.FirstOrDefault(x => x.Key == key);

                    if (entry != null)
                    {
                        Stats.Count(new string[] { mapping.StatSpecifier, entry.Combined });
                        DralaNia.Count("tutorial", entry.Combined, null, null,
                            ICollectionExtensions.AddInl<string, object>(DralaNia.AutoStandardLevelFields, "step", entry.Combined));
                        // Returning here skips the default mapping, so one call reports at most
                        // once.
                        return;
                    }
                }
            }
        }

		var defaultEntry = DefaultStatMapping.Entries.FirstOrDefault(x => x.Key == key);

		if (defaultEntry != null)
		{
			Stats.Count(new string[] { DefaultStatMapping.StatSpecifier, defaultEntry.Combined });
			DralaNia.Count("tutorial", defaultEntry.Combined, null, null,
				ICollectionExtensions.AddInl<string, object>(DralaNia.AutoStandardLevelFields, "step", defaultEntry.Combined));
		}
	}

    private void LoadFromDictionary(Dictionary<string, object> data)
    {
		// Loading replaces the current list rather than merging into it.
		this.CompletedSteps.Clear();

        if (data.ContainsKey("completed"))
        {
            foreach (string stepStr in data["completed"] as IList)
            {
                // Empty or unknown names are dropped. Enum.IsDefined is case-sensitive, so only
                // exact-case names get through even though Parse ignores case.
                if (!string.IsNullOrEmpty(stepStr) && Enum.IsDefined(typeof(FTUEStep), stepStr))
                    this.CompletedSteps.Add((FTUEStep)Enum.Parse(typeof(FTUEStep), stepStr, true));
            }
        }

        // Backwards compat
        if (StepIsComplete(FTUEStep.Overview))
        {
            // A save with Overview complete also gains FirstSpin and FirstMatches plus their
            // dependencies. Each of these calls marks the component dirty and fires the event only
            // if its step was missing.
            MarkAsComplete(FTUEStep.FirstSpin);
            MarkAsComplete(FTUEStep.FirstMatches);
        }

        // Fires at the end so listeners see the loaded state even when nothing was migrated.
        this.CompletedStepsChanged();
    }

	private void MarkAsCompleteRecursive(FTUEStep step)
	{
		// The Contains check stops recursion at steps already added, so shared dependencies are
		// handled once and a cycle in StepDependencies cannot loop forever.
		if(!this.CompletedSteps.Contains(step))
		{
			this.CompletedSteps.Add(step);

			IEnumerable<FTUEStep> dependencies = this.GetDependencies(step);

			if (dependencies != null)
			{
				foreach (FTUEStep dependency in dependencies)
				{
					this.MarkAsCompleteRecursive(dependency);
				}
			}
		}
	}

	private IEnumerable<FTUEStep> GetDependencies(FTUEStep step)
	{
		// The first definition for a step wins, and null means the step has no dependencies.
		foreach (var stepDef in StepDependencies)
		{
			if (stepDef.Step == step)
				return stepDef.Dependencies;
		}

		return null;
	}

    [Serializable]
    public class StepDefinition
    {
        public FTUEStep Step;
        public FTUEStep[] Dependencies;
    }

	[Serializable]
    public class StatEntry
    {
        public string Key;
        public string Ordinal;

        public string Combined
        {
            // For example, Ordinal "03" and Key "spin" combine to "03_spin", which becomes the
            // stat name and the "step" field.
            get { return Ordinal + "_" + Key; }
        }
    }
	
	[Serializable]
	public class StatMapping
	{
		public RuntimeConfiguration.Constraint[] Constraints;
        public string StatSpecifier;
        public StatEntry[] Entries;
	}

    public StepDefinition[] StepDependencies;
	public CardRank[] FirstSpinReels;
	public PresetGameState FirstPlayState;
	public StatMapping[] StatMappings;
	public StatMapping DefaultStatMapping;
}
