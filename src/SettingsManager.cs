using System;
using Newtonsoft.Json;
using LorreNix.Parameters;

/// <summary>
/// The settings of a session: its parameters.
/// </summary>
[Serializable]
public class SettingsManager
{
    public SessionParametersManager SessionParametersManager = new SessionParametersManager();

    public SettingsManager Clone()
    {
        return JsonConvert.DeserializeObject<SettingsManager>(JsonConvert.SerializeObject(this));
    }
}
