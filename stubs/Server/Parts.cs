// The parts of an upload in progress, <folder>/<n>.part, joined into one file when the last has arrived.
using System.IO;
using System.Linq;

static class Parts
{
    public static string PartFile(string folder, int part)
    {
        return Path.Combine(folder, part + ".part");
    }

    public static int[] Missing(string folder, int count)
    {
        return Enumerable.Range(1, count).Where(p => !File.Exists(PartFile(folder, p))).ToArray();
    }

    /// <summary>Joins parts 1 to count into the file and deletes their folder; false while a part is missing.</summary>
    public static bool Join(string folder, int count, string joined)
    {
        if (Missing(folder, count).Length > 0)
            return false;
        using (FileStream file = File.Create(joined))
        {
            for (int p = 1; p <= count; p++)
                file.Write(File.ReadAllBytes(PartFile(folder, p)));
        }
        Directory.Delete(folder, true);
        return true;
    }
}
