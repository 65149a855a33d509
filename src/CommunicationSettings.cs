/// <summary>
/// Holds one exchange's selected module string, selected patient and SettingsManager, whose session
/// parameter table the handler fills and reads. Null strings become "" and a missing
/// SettingsManager is replaced by a new one. The copy constructor and Clone clone the
/// SettingsManager instead of sharing it.
/// </summary>
public class CommunicationSettings
{
    public string SelectedModule;
    public string SelectedPatient;
    public SettingsManager Settings;

    public CommunicationSettings()
    {
        SelectedModule = "";
        SelectedPatient = "";
        Settings = new SettingsManager();
    }
    public CommunicationSettings(string selectedModule, string selectedPatient = "", SettingsManager settings = null)
    {
        SelectedModule = selectedModule?.Clone() as string ?? "";
        SelectedPatient = selectedPatient?.Clone() as string ?? "";
        Settings = settings != null ? settings.Clone() : new SettingsManager();
    }
    public CommunicationSettings(CommunicationSettings other)
    {
        SelectedModule = other.SelectedModule?.Clone() as string ?? "";
        SelectedPatient = other.SelectedPatient?.Clone() as string ?? "";
        Settings = other.Settings != null ? other.Settings.Clone() : new SettingsManager();
    }

    public CommunicationSettings Clone()
    {
        return new CommunicationSettings(this);
    }
}
