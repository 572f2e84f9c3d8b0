using System;
using System.Collections.Generic;
using System.Linq;

public static class Experiments
{
    /// <summary>
    /// Merges client keys prefixed "Experiments." with the "AreaAdditions" list; keys are matched
    /// case-insensitively on the prefix.
    /// </summary>
    public static IDictionary<string, int> GetAllVariants()
    {
        var result = new Dictionary<string, int>();
        RuntimeConfiguration config = PlayerSingleton.Get<RuntimeConfiguration>();

        // Clientside ones start with 'Experiments.'
        IEnumerable<KeyValuePair<string, string>> experiments =
            config.ModifiedValues.Where(kvp => kvp.Key.StartsWith("Experiments.", StringComparison.CurrentCultureIgnoreCase));

        // Start with all experiments that set constraints on an exeriment name
        foreach (KeyValuePair<string, string> kvp in experiments)
        {
            // Remove Experiment.'s from the keys
            try
            {
                // Only non-numeric values are skipped; a key repeated in another case keeps the last.
                result[kvp.Key.Substring("Experiments.".Length)] = int.Parse(kvp.Value);
            }
            catch (FormatException) {}
        }

        // Check 'AreaAdditions' too
        string additionsStr = PlayerSingleton.Get<RuntimeConfiguration>().GetValue("AreaAdditions", string.Empty);

        if (!string.IsNullOrEmpty(additionsStr))
        {
            // Serverside config comes in the form variant1:index1;variant2:index2...
            IEnumerable<string> variants = additionsStr.Split(';').Where(x => !string.IsNullOrEmpty(x));

            // Add to the existing dictionary of experiments based on the keys
            foreach (string keyPair in variants)
            {
                // "deck:2" gives ["deck","2"]; an entry without a colon fails on pair[1] and is
                // dropped by the catch.
                string[] pair = keyPair.Split(':');

                try
                {
                    // A key already set by an "Experiments." entry throws here and is skipped, so
                    // the client value wins.
                    result.Add(pair[0], int.Parse(pair[1]));
                }
                catch
                {
                    // Just in case serverside config is hoed up
                    // Continue without doing anything
                }
            }
        }

        return result;
    }

	public static string GetVariantsSummary()
	{
        return FormatVariantsReport(GetAllVariants());
	}

    public static string FormatVariantsReport(IDictionary<string, int> variants)
    {
        // Produces "a:1;b:2", the same shape AreaAdditions is parsed from.
        return string.Join(";", variants.Select(x => x.Key + ":" + x.Value).ToArray());
    }

    public static int GetVariant(IComparable experimentName, int defaultVariant = 0)
    {
        return PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Experiments." + experimentName, defaultVariant);
    }
}
