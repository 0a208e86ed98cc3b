/*
 * Helpers that attach the settings component for a deformation mode and turn its values into
 * per-vertex offsets. AddSettingsScript reuses or adds a RippleSettings or DisturbSettings
 * component and restores saved values into it. GenerateDeform reads that component's values on
 * each call and produces one viewport-space offset per vertex of a (width+1) by (height+1) grid.
 */
using UnityEngine;

internal static class DFX {
    public static BackupData GetSettingsValues(Settings fxSettings) {
        // A missing or destroyed component counts as false here, so callers get a BackupData with
        // default fields instead of null.
        return fxSettings ? fxSettings.GetValues() : new BackupData();
    }

    public static Settings AddSettingsScript(DFXMode mode, GameObject obj, BackupData backup) {
        Settings fxSettings;

        switch (mode) {
            case DFXMode.Ripple:
                fxSettings = (Settings)obj.GetComponent(typeof(RippleSettings));
                if (fxSettings == null)
                    fxSettings = (Settings)obj.AddComponent(typeof(RippleSettings));
                break;

            case DFXMode.Disturb:
                fxSettings = (Settings)obj.GetComponent(typeof(DisturbSettings));
                if (fxSettings == null)
                    fxSettings = (Settings)obj.AddComponent(typeof(DisturbSettings));
                break;
            default:
                // Any mode other than Ripple and Disturb gets no settings component.
                return null;
        }

        if (backup != null) fxSettings.SetValues(backup);
        return fxSettings;
    }

    public static Vector2[] GenerateDeform(DFXMode mode, Settings fxSettings, int width, int height) {
        BackupData values = fxSettings.GetValues();
        // Speed times the current time becomes the phase added to every angle below.
        values.valueC *= Time.time;

        width++;
        height++;
        Vector2[] deform = new Vector2[width * height];
        float totalRadius;
        int i;

        switch (mode) {
            case DFXMode.Ripple:
                // valueB is limited to 0..0.25. Example: height 4 becomes 5 rows, valueB 1 becomes
                // 0.25, and totalRadius is 4 / 0.25 = 16. Row 2 then gets the angle 2 * 0.25 / 16
                // * 360 = 11.25, plus the phase.
                values.valueB = Mathf.Clamp01(values.valueB) * 0.25f;

                if (values.deformX) {
                    totalRadius = (height - 1) / values.valueB;
                    for (int row = 0; row < height; row++) {
                        float rad = (row * values.valueB / totalRadius) * 360 + values.valueC;
                        Vector3 radMatrix = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0);

                        Vector3 move = radMatrix * values.valueA;
                        move = Camera.main.WorldToViewportPoint (move);
                        // Subtracting 0.5 from the viewport position makes a point that maps to
                        // the viewport centre give a zero offset.
                        Vector2 move2 = new Vector2 (move.x - 0.5f, move.y - 0.5f);

                        int rowOffset = row * width;
                        for (i = 0; i < width; i++)
                            deform[rowOffset + i] = move2;
                    }
                }

                if (values.deformY) {
                    totalRadius = (width - 1) / values.valueB;
                    for (int col = 0; col < width; col++) {
                        float rad = (col * values.valueB / totalRadius) * 360 + values.valueC;
                        Vector3 radMatrix = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0);
                        Vector3 move = radMatrix * values.valueA;
                        move = Camera.main.WorldToViewportPoint (move);
                        Vector2 move2 = new Vector2 (move.x - 0.5f, move.y - 0.5f);

                        // Column offsets are added to whatever the row pass stored, so with both
                        // axes on, each vertex gets the sum of its row offset and its column
                        // offset.
                        for (i = 0; i < height; i++)
                            deform[i * width + col] += move2;
                    }
                }
                break;

            case DFXMode.Disturb:
                for (int row = 0; row < height; row++) {
                    int rowOffset = row * width;
                    for (int col = 0; col < width; col++) {
                        // The angle depends on col + row, so vertices on the same anti-diagonal
                        // share one offset.
                        float rad = (col + row) * values.valueB * 360 + values.valueC;
                        Vector3 radMatrix = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0);

                        Vector3 move = radMatrix * values.valueA;
                        move = Camera.main.WorldToViewportPoint (move);
                        Vector2 move2 = new Vector2 (move.x - 0.5f, move.y - 0.5f);

                        deform[rowOffset + col] = move2;
                    }
                }
                break;
        }
        return deform;
    }
}
