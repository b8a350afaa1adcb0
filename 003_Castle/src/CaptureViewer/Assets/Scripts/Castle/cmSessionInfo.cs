/*
 * Holds four session strings for a token, assignment attempt, course section and rubric version,
 * each starting empty rather than null.
 */
using UnityEngine;

namespace Castle
{
    public class cmSessionInfo
    {
        public string token = string.Empty;
        public string assignment_attempt = string.Empty;
        public string course_section_id = string.Empty;
        public string rubric_version_id = string.Empty;
        public cmSessionInfo()
        {
        }
    }
}
