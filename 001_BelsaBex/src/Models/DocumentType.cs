/*
 * Eight document kinds, Draft through Custom, numbered 0 to 7 in declaration order.
 */
namespace BelsaBex.Models;

public enum DocumentType
{
    Draft,
    Master,
    Circuits,
    Sample,
    NotForIssue,
    Satisfactory,
    Unsatisfactory,
    Custom
}
