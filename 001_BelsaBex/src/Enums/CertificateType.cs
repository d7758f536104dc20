/*
 * Certificate kinds. The first five fix their values at 0 to 4, and the four emergency lighting
 * kinds follow as 5 to 8.
 */
namespace BelsaBex.Enums;

public enum CertificateType
{
    EICR = 0,
    DEICR = 1,
    EIC = 2,
    DEIC = 3,
    MW = 4,
    EmergencyLightingCompletionCertificateForSmallInstallations,
    EmergencyLightingCompletionCertificateForLargeInstallations,
    EmergencyLightingExistingSiteComplianceCertificate,
    EmergencyLightingPeriodInspectionCertificate
}
