/// <summary>
/// Evaluation is the default value, which the licence controller reports as a trial.
/// </summary>
public enum LicenseKind
{
    Evaluation,
    Default
}
