// Flags the config sends.
public enum MachineSettings
{
    EHT_LowFPS = 4,
}
