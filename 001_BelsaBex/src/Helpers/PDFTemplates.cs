/*
 * Holds each PDF template and image as a base64 compile-time constant string, so a builder gets
 * its bytes by decoding the text and needs no file or resource lookup. Seven base strings carry
 * the data, six private and one internal, and every public name is an alias of one of them, so
 * many names resolve to identical text. The templates are grouped by certificate (minor works,
 * EIC, EICR, board pages and the additional supply page), with blue, purple and red variants
 * beside the plain ones. The result marks and scheme logos follow, and all of them are drawn from
 * the two image strings.
 */
namespace BelsaBex.Helpers
{
    /// <summary>
    /// The templates and images the older PDFBuilder (and the result marks and scheme logos of the 18.2 builder) load,
    /// as base64. Each template is a set of blank A4 pages with the page count its builder fills (board pages are A4
    /// landscape); each image is a blank placeholder: PNG, except the scheme logos the builders decode as JPEG.
    /// </summary>
    public static class PDFTemplates
    {
        /// <summary>
        /// The base for the three guidance templates, the additional supply template and the four
        /// observation continuation templates, so editing this one string changes all eight public
        /// names at once.
        /// </summary>
        const string OnePage = "JVBERi0xLjQKJeLjz9MKNSAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjYgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQo3IDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjggMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9PYmpTdG0vTiA0IC9GaXJzdCAyMCAvTGVuZ3RoIDE4OSA+PgpzdHJlYW0KeJxsjssKwjAQRX/lfoHTR+oDQkAD3YgoIm5KF0GHUtCMJBH078VWN+Jm4F7OuUyODAWmCiXmCgp5UUJrOjxvDLIuuYt0dOQQe/GgfKJo5zqOKJFhT8tTkFrCFcUYazStMVpT3fPlHNG0ZLffbtwcdLJy9wk5aN2/MfXW8YvRnqPcw4kjtDaGrPjEPkU0s4GfDrcaXdrwuXcreaDJgAyoFhUwVwXQ0s4F9unztA1y+88Z8wIAAP//AwCrbUl7CmVuZHN0cmVhbQplbmRvYmoNCjkgMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9YUmVmL1cgWzEgIDIgIDEgIF0vSW5kZXggWzAgIDEwICBdL1Jvb3QgMSAwIFIvU2l6ZSAxMCAvSUQgWzxENEQ2Mzk0RDhDMzQzMENEQjM5MjgzQjQ2N0M3OTYwRD4gPEQ0RDYzOTREOEMzNDMwQ0RCMzkyODNCNDY3Qzc5NjBEPiBdL0xlbmd0aCA1MCA+PgpzdHJlYW0KeJwUw0ENACAQBLGZ5XM/RGEJlUjBxBGalG5C/YZKqCETWchGDnp5AAAA//8DAGHoBK0KZW5kc3RyZWFtCmVuZG9iag0KDQpzdGFydHhyZWYNCjQ5MCANCiUlRU9GDQo=";
        /// <summary>
        /// Only MinorWorksMain refers to this base; no other public name shares it.
        /// </summary>
        const string TwoPages = "JVBERi0xLjQKJeLjz9MKNSAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjYgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQo3IDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjkgMCBvYmoKPDwvTGVuZ3RoIDMgPj4Kc3RyZWFtCiBRCgplbmRzdHJlYW0KZW5kb2JqDQoxMCAwIG9iago8PC9MZW5ndGggMCA+PgpzdHJlYW0KCmVuZHN0cmVhbQplbmRvYmoNCjExIDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjEyIDAgb2JqCjw8L0ZpbHRlciAvRmxhdGVEZWNvZGUvVHlwZSAvT2JqU3RtL04gNSAvRmlyc3QgMjYgL0xlbmd0aCAyMTIgPj4Kc3RyZWFtCnicrI7BasMwEER/Zb6gKylyYoMwtAJfSmgIpRfjg0iWYEi1QVIg/fsSub2UHnroZZZd3uyMhoLB2mKF1sJCmw4tTLOBc/T6cWGQDyWc5URvnPIsEaQfLO3CiTNWUNjT4yHJIOkdZlkHjFPfO0fDzOdjxjiRf/m+LT+rnbxcY4EBPc93rL3bYatOP2Dac5ZrOnCGc31PXmLhWDLGTeXXVZvFS1s+zuFJbhgVoICma4DWGmCiXUgcy1d1n+TyO/fnfK1rqFZ1dP/Z4BMAAP//AwA04G38CmVuZHN0cmVhbQplbmRvYmoNCjEzIDAgb2JqCjw8L0ZpbHRlciAvRmxhdGVEZWNvZGUvVHlwZSAvWFJlZi9XIFsxICAyICAxICBdL0luZGV4IFswICAxNCAgXS9Sb290IDEgMCBSL1NpemUgMTQgL0lEIFs8RUE4RTExRjc5QTNEREIwNEM4RTU5MEJCMEEyQUQ1QkI+IDxFQThFMTFGNzlBM0REQjA0QzhFNTkwQkIwQTJBRDVCQj4gXS9MZW5ndGggNjEgPj4Kc3RyZWFtCnicFMixEYAgFAXBu4fhn6EVeqAle7Asc4sCh2CTZW9CHYZKqCYdmch9/pIPWehAH8zLDwAA//8DALHpBl8KZW5kc3RyZWFtCmVuZG9iag0KDQpzdGFydHhyZWYNCjcwMyANCiUlRU9GDQo=";
        /// <summary>
        /// Shared by twelve names: EICDomestic, the three coloured EIC domestic schedules, and the
        /// plain and coloured EICRMain and EICRDomesticSchedule sets. Giving one of these its own
        /// template means pointing that name at a new constant, not editing this one.
        /// </summary>
        const string ThreePages = "JVBERi0xLjQKJeLjz9MKNSAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjYgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQo3IDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjkgMCBvYmoKPDwvTGVuZ3RoIDMgPj4Kc3RyZWFtCiBRCgplbmRzdHJlYW0KZW5kb2JqDQoxMCAwIG9iago8PC9MZW5ndGggMCA+PgpzdHJlYW0KCmVuZHN0cmVhbQplbmRvYmoNCjExIDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjEzIDAgb2JqCjw8L0xlbmd0aCAzID4+CnN0cmVhbQogUQoKZW5kc3RyZWFtCmVuZG9iag0KMTQgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQoxNSAwIG9iago8PC9MZW5ndGggMzYgPj4Kc3RyZWFtCiBxCjEgMCAwIDEgMCA4NDIgY20KMSAwIDAgLTEgMCAwIGNtCgplbmRzdHJlYW0KZW5kb2JqDQoxNiAwIG9iago8PC9GaWx0ZXIgL0ZsYXRlRGVjb2RlL1R5cGUgL09ialN0bS9OIDYgL0ZpcnN0IDMzIC9MZW5ndGggMjI4ID4+CnN0cmVhbQp4nMRQQWrDMBD8yrygq5Vk1wZhSAW+hNAQSi/GB5OIYEitIDnQ/r5kRS+lhx4Kvcyyy8zO7DIUNGoLg8bCgk2NBrq2YA3TWjhHLx/XAPLTOl3imV5DynNcQPxgaT+dQ4aBwoE2xxT7mN6gS9tjGLvOOerncDllDCP5569Z2Sly8vG2rDCg7XynsejRCFrB7xo6hBxv6RgynOs68nFZw7JmDI/CrwWroqVdOM3TU3zHoAAFVG0FNFYDI+2nFMT8HtmneP2Z92t/ZjFlJaX9jwTlbC6fY9n7VxE+AQAA//8DAM0+kv4KZW5kc3RyZWFtCmVuZG9iag0KMTcgMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9YUmVmL1cgWzEgIDIgIDEgIF0vSW5kZXggWzAgIDE4ICBdL1Jvb3QgMSAwIFIvU2l6ZSAxOCAvSUQgWzxBNUM4QTU0MDdGNjE5ODg5OEE3QUJGMkFEODk3Q0I3Qj4gPEE1QzhBNTQwN0Y2MTk4ODk4QTdBQkYyQUQ4OTdDQjdCPiBdL0xlbmd0aCA3MSA+PgpzdHJlYW0KeJwUyDEVgDAQwNDkCjMnBQ99dYQHJhyhADFIoLwbMvwwJ0FWBhlBNtmQjhz1F3mQD93Lq57ojb4YA9vFDwAA//8DACUSCE8KZW5kc3RyZWFtCmVuZG9iag0KDQpzdGFydHhyZWYNCjkwOSANCiUlRU9GDQo=";
        /// <summary>
        /// Shared by nine names: EICMain, EICCommercial, the blue, purple and red EIC schedules,
        /// and the plain and coloured EICRSchedule set.
        /// </summary>
        const string FourPages = "JVBERi0xLjQKJeLjz9MKNSAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjYgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQo3IDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjkgMCBvYmoKPDwvTGVuZ3RoIDMgPj4Kc3RyZWFtCiBRCgplbmRzdHJlYW0KZW5kb2JqDQoxMCAwIG9iago8PC9MZW5ndGggMCA+PgpzdHJlYW0KCmVuZHN0cmVhbQplbmRvYmoNCjExIDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDg0MiBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjEzIDAgb2JqCjw8L0xlbmd0aCAzID4+CnN0cmVhbQogUQoKZW5kc3RyZWFtCmVuZG9iag0KMTQgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQoxNSAwIG9iago8PC9MZW5ndGggMzYgPj4Kc3RyZWFtCiBxCjEgMCAwIDEgMCA4NDIgY20KMSAwIDAgLTEgMCAwIGNtCgplbmRzdHJlYW0KZW5kb2JqDQoxNyAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjE4IDAgb2JqCjw8L0xlbmd0aCAwID4+CnN0cmVhbQoKZW5kc3RyZWFtCmVuZG9iag0KMTkgMCBvYmoKPDwvTGVuZ3RoIDM2ID4+CnN0cmVhbQogcQoxIDAgMCAxIDAgODQyIGNtCjEgMCAwIC0xIDAgMCBjbQoKZW5kc3RyZWFtCmVuZG9iag0KMjAgMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9PYmpTdG0vTiA3IC9GaXJzdCA0MCAvTGVuZ3RoIDI0NSA+PgpzdHJlYW0KeJzEUcFKxDAQ/ZX3BU4mTbpdCAUN9CLisoiX0kPZDUthTZYkC/r30kQv4sGD6GWGCe+9vDfDEJBoFRp0CgqsGnSQGwZLKMHgFrqRMIae3i4OZOc8n8OJnl1MS/AgvlG0m08uoYHAnm4PMQwhvkDWccA49b0xNCzufEwYJ7KPn29Vs9DJhqvPUKD7ZYVxu/JXG2vrSlWlfqXS3qVwjQeXYEzfkw0+O58Txk3BVyFdufTgjst8F14xCkAAequBTklgot0cnc8fQWwMl+9xP/6fuWYQpW3/w4GuDurmuOj+tYWam+sJud7klyy8AwAA//8DAK5huAMKZW5kc3RyZWFtCmVuZG9iag0KMjEgMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9YUmVmL1cgWzEgIDIgIDEgIF0vSW5kZXggWzAgIDIyICBdL1Jvb3QgMSAwIFIvU2l6ZSAyMiAvSUQgWzw0M0ZEODUyNUI1M0RFNTkyOTQzMzI1MjEzQ0U0QjEyQj4gPDQzRkQ4NTI1QjUzREU1OTI5NDMzMjUyMTNDRTRCMTJCPiBdL0xlbmd0aCA4MiA+PgpzdHJlYW0KeJwUyDEVgDAQwNDkWlhZKgQPPFwggwkDmEECChCDBMq7IcMPvRO0zKBF0IpMyILs+as8yIfO6UFP9Ebf9GisGAfGhaVg3fgBAAD//wMAtewJhgplbmRzdHJlYW0KZW5kb2JqDQoNCnN0YXJ0eHJlZg0KMTExNiANCiUlRU9GDQo=";
        /// <summary>
        /// Unlike the other bases, this one backs only the board pages: the main and continuation
        /// page in plain and in each of the three colours, eight names in all.
        /// </summary>
        const string OneLandscapePage = "JVBERi0xLjQKJeLjz9MKNSAwIG9iago8PC9MZW5ndGggMyA+PgpzdHJlYW0KIFEKCmVuZHN0cmVhbQplbmRvYmoNCjYgMCBvYmoKPDwvTGVuZ3RoIDAgPj4Kc3RyZWFtCgplbmRzdHJlYW0KZW5kb2JqDQo3IDAgb2JqCjw8L0xlbmd0aCAzNiA+PgpzdHJlYW0KIHEKMSAwIDAgMSAwIDU5NSBjbQoxIDAgMCAtMSAwIDAgY20KCmVuZHN0cmVhbQplbmRvYmoNCjggMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9PYmpTdG0vTiA0IC9GaXJzdCAyMCAvTGVuZ3RoIDE4OSA+PgpzdHJlYW0KeJxsjssKwjAQRX/lfoHTR+oDQkAD3YgoIm5KF0GHUtCMJBH078VWN+Jm4F7OuUyODAWmCiXmCgp5UUJrOjxvDLIuuYt0dOQQe/GgfKJo5zqOKJFhT8tTkFrCFcUYazStMVpT3fPlHNG0ZLffbtwcdLJy9wk5aN2/MfXW8YvRnqPcw4kjtDaGrPjEPkU0s4GfDrcaXdrwuXcreaDJgAyYqwKoFhXQ0s4F9unztA1y+88Z8wIAAP//AwCrO0l7CmVuZHN0cmVhbQplbmRvYmoNCjkgMCBvYmoKPDwvRmlsdGVyIC9GbGF0ZURlY29kZS9UeXBlIC9YUmVmL1cgWzEgIDIgIDEgIF0vSW5kZXggWzAgIDEwICBdL1Jvb3QgMSAwIFIvU2l6ZSAxMCAvSUQgWzw5RkY3MjA2MTVDN0MxNTI4NjBDNDc2NDM2MzQ5RTk4MD4gPDlGRjcyMDYxNUM3QzE1Mjg2MEM0NzY0MzYzNDlFOTgwPiBdL0xlbmd0aCA1MCA+PgpzdHJlYW0KeJwUw0ENACAQBLGZ5XM/RGEJlUjBxBGalG5C/YZKqCETWchGDnp5AAAA//8DAGHoBK0KZW5kc3RyZWFtCmVuZG9iag0KDQpzdGFydHhyZWYNCjQ5MCANCiUlRU9GDQo=";
        /// <summary>
        /// Internal rather than private, so other classes of the assembly can read it directly. It
        /// backs all nine result marks and the ELECSA and BSI logos.
        /// </summary>
        internal const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAABHNCSVQICAgIfAhkiAAAABZJREFUCJlj/P///38GJMDEgAYICwAABl0EBLhJJOwAAAAASUVORK5CYII=";
        /// <summary>
        /// Backs the five scheme logos that the builders decode as JPEG; swapping a logo for a PNG
        /// also needs the builder that decodes it to change.
        /// </summary>
        const string BlankJpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/2wBDARESEhgVGC8aGi9jQjhCY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2P/wAARCAAEAAQDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAf/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFAEBAAAAAAAAAAAAAAAAAAAAAP/EABQRAQAAAAAAAAAAAAAAAAAAAAD/2gAMAwEAAhEDEQA/AKAAD//Z";

        /// <summary>
        /// Because these are public const fields, C# copies their values into any assembly compiled
        /// against them, so such an assembly must be rebuilt before it sees a new template.
        /// </summary>
        public const string MinorWorksMain = TwoPages;
        public const string MinorWorksGuidance = OnePage;

        /// <summary>
        /// The EIC main and commercial templates share one base, so a builder that chooses between
        /// them gets the same bytes either way.
        /// </summary>
        public const string EICMain = FourPages;
        public const string EICDomestic = ThreePages;
        /// <summary>
        /// The blue, purple and red variants equal the plain EICDomestic text, so the colour a
        /// builder picks does not change what it loads.
        /// </summary>
        public const string EICDomesticScheduleBlue = ThreePages;
        public const string EICDomesticSchedulePurple = ThreePages;
        public const string EICDomesticScheduleRed = ThreePages;
        public const string EICCommercial = FourPages;
        /// <summary>
        /// The coloured EIC schedules have no plain EICSchedule sibling; a caller that needs an
        /// uncoloured EIC schedule has no constant of that name here.
        /// </summary>
        public const string EICScheduleBlue = FourPages;
        public const string EICSchedulePurple = FourPages;
        public const string EICScheduleRed = FourPages;
        public const string EICGuidance = OnePage;

        /// <summary>
        /// The EICR main page and its three coloured versions resolve to one string.
        /// </summary>
        public const string EICRMain = ThreePages;
        public const string EICRMainBlue = ThreePages;
        public const string EICRMainPurple = ThreePages;
        public const string EICRMainRed = ThreePages;
        /// <summary>
        /// The domestic schedule set, plain and coloured, shares its base with EICRMain above, so
        /// the two are equal strings.
        /// </summary>
        public const string EICRDomesticSchedule = ThreePages;
        public const string EICRDomesticScheduleBlue = ThreePages;
        public const string EICRDomesticSchedulePurple = ThreePages;
        public const string EICRDomesticScheduleRed = ThreePages;
        /// <summary>
        /// The EICR schedule set, plain and coloured, shares its base with the EIC schedules.
        /// </summary>
        public const string EICRSchedule = FourPages;
        public const string EICRScheduleBlue = FourPages;
        public const string EICRSchedulePurple = FourPages;
        public const string EICRScheduleRed = FourPages;
        public const string EICRGuidance = OnePage;
        /// <summary>
        /// The plain name is spelled Observations and the coloured names Observation, so a caller
        /// building a name from a colour must handle both spellings.
        /// </summary>
        public const string EICRObservationsContinuation = OnePage;
        public const string EICRObservationContinuationBlue = OnePage;
        public const string EICRObservationContinuationPurple = OnePage;
        public const string EICRObservationContinuationRed = OnePage;

        /// <summary>
        /// All eight board names below share the landscape base, which is kept apart from the
        /// portrait bases because the board pages are landscape.
        /// </summary>
        public const string BoardMain = OneLandscapePage;
        public const string BoardMainBlue = OneLandscapePage;
        public const string BoardMainPurple = OneLandscapePage;
        public const string BoardMainRed = OneLandscapePage;
        /// <summary>
        /// The continuation page repeats the main board page's base.
        /// </summary>
        public const string BoardContinuation = OneLandscapePage;
        public const string BoardContinuationBlue = OneLandscapePage;
        public const string BoardContinuationPurple = OneLandscapePage;
        public const string BoardContinuationRed = OneLandscapePage;

        /// <summary>
        /// The additional supply page shares the portrait base of the guidance pages.
        /// </summary>
        public const string AdditionalSupply = OnePage;

        // Result marks.
        public const string C1 = BlankPng;
        /// <summary>
        /// Each result mark is the same internal PNG, so the marks compare equal as strings and
        /// cannot be told apart by value.
        /// </summary>
        public const string C2 = BlankPng;
        public const string C3 = BlankPng;
        public const string FI = BlankPng;
        public const string LIM = BlankPng;
        public const string NA = BlankPng;
        public const string NV = BlankPng;
        public const string Pass = BlankPng;
        /// <summary>
        /// Pass and Fail hold identical text, as do the C1 to LIM marks above.
        /// </summary>
        public const string Fail = BlankPng;

        // Scheme logos: BSI and ELECSA are read as PNG, the others as JPEG.
        public const string NICApproved = BlankJpeg;
        /// <summary>
        /// NICApproved and NICDomestic resolve to the same JPEG text.
        /// </summary>
        public const string NICDomestic = BlankJpeg;
        public const string Napit = BlankJpeg;
        public const string ECA = BlankJpeg;
        public const string Stroma = BlankJpeg;
        /// <summary>
        /// ELECSA and BSI alias the PNG shared with the result marks.
        /// </summary>
        public const string Elecsa = BlankPng;
        public const string BSI = BlankPng;
    }
}
