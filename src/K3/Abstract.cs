/*
 * Two plain data holders: a document abbreviation code with flags for cancelled and credit-note
 * documents, and a salutation paired with its code.
 */
namespace K3.Abstract
{
    public class BelegAbkuerzungen
    {
        public string Code { get; set; }
        public bool IsEntwertet { get; set; }
        public bool IsGutschrift { get; set; }
    }

    public class anredeCodes
    {
        public string Anrede { get; set; }
        public string Code { get; set; }
    }
}
