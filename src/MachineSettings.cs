// Flags of YPData.curMachineSettings (device properties from the config); 4 is the low-fps flag FSBlockMergeHandler tests.
public enum MachineSettings
{
    EHT_LowFPS = 4,
}
