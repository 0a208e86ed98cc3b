/// <summary>
/// Keeps at most one saved set of effect values for each deformation mode. pointer counts the
/// filled slots of list. SetBackup overwrites the fields of an existing entry for the same mode, or
/// else appends a new entry. GetBackup returns the matching entry, or null.
/// </summary>
public class BackupBuffer {
    public int pointer;
    public BackupData[] list = new BackupData[5];

    public void SetBackup(BackupData data) {
        for (int i = 0; i < pointer; i++) {
            if (list[i].deformationFx == data.deformationFx) {
                list[i].valueA = data.valueA;
                list[i].valueB = data.valueB;
                list[i].valueC = data.valueC;
                list[i].deformX = data.deformX;
                list[i].deformY = data.deformY;
                return;
            }
        }

        list[pointer] = data;
        pointer++;
    }
    public BackupData GetBackup(DFXMode mode) {
        for (int i = 0; i < pointer; i++) {
            if (list[i].deformationFx == mode) {
                return list[i];
            }
        }

        return null;
    }
}
