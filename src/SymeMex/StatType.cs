/*
 * Statistic kinds with fixed explicit values, which reordering the members won't change.
 */
namespace SymeMex
{
    public enum StatType
    {
        Completed = 67,
        Uploaded = 85,
        Partial = 80
    }
}
