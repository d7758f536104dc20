/*
 * Fills the emergency lighting schedules for four certificate types, one public static method per
 * type, each creating EmergencyLightingScheduleItem objects from literal values in a fixed
 * sequence and calling Save(true, true) on every one as soon as it is built. A local displayOrder
 * counter, starting at 0 and pre-incremented inside each initializer, gives the items of one
 * method consecutive DisplayOrder values from 1, so the order of the blocks in the source is the
 * order recorded. Section headings are stored as items too, marked with HideClause or IsHeader and
 * carrying their heading text in Recommendations. The methods share no fields and do not call each
 * other, and none of them checks for items already saved before saving again.
 */
using IxsaNia.Models;
using BelsaBex.Enums;

namespace IxsaNia.Helpers;

/// <summary>
/// Has no fields or constructor; every member is a static method whose only inputs are the literals
/// written in its body, so changing what a schedule contains means editing, adding or moving the
/// blocks below and accepting that every later DisplayOrder in that method shifts with them.
/// </summary>
public static class SeedDatabase
{
	/// <summary>
	/// Builds 31 items for the small installation completion certificate, 4 of them HideClause
	/// headings and 27 question rows, with DisplayOrder values 1 to 31. Every item here uses the
	/// Generic schedule type and phrases Recommendations as a question, so the schedule reads as a
	/// checklist that the headings split into design, components and installation, test facilities
	/// and final acceptance sections.
	/// </summary>
	public static void SeedEmergencyLightingCompletionOfSmallInstallationSchedules()
	{
		// Each initializer below uses ++displayOrder, which increments before the value is read,
		// so the first item gets 1 rather than 0; the fifth item, the log book question, gets 5,
		// and the Check of design heading that follows gets 6. The counter lives only inside this
		// method.
		int displayOrder = 0;

		// Clause 4.2
		new EmergencyLightingScheduleItem
		{
			// Every block in this method sets this same CertificateType value, and it is the only
			// property that ties a row to this schedule; a block copied in from another method
			// keeps its old certificate type unless this line is changed as well.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "4.2",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are plans of the system available and correct?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			// This item and the next both carry ClauseNumber 6.7 and receive DisplayOrder 2 and 3;
			// nothing here treats ClauseNumber as unique, so the counter is what tells repeated
			// clause values apart in sequence.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,

			Recommendations = "Has the system been designed for the correct mode of operation category?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			// Recommendations holds the full question text shown for the row; it is the only
			// property that differs between this block and the one before it, apart from
			// DisplayOrder.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Has the system been designed for the correct emergency duration period?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// ClauseNumber is free text, and this method mixes bare numbers such as 4.2 with
			// prefixed forms such as Clause 11; the strings are stored exactly as written, so
			// anything that matches or sorts on this field meets both forms.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "Clause 11",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is a completion certificate available with photometric design data?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// EngineerFunction is a single comma-separated string rather than a list; this row has
			// three letters, D,I,V, where the four rows above it have two.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "Clause 11",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is a test log book available and are the entries up to date?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Check of design
		new EmergencyLightingScheduleItem
		{
			// Headings are ordinary items with HideClause set, empty ClauseNumber and
			// EngineerFunction, and the heading text placed in Recommendations. Because they draw
			// from the same counter, this one takes DisplayOrder 6 and sits between the log book
			// question at 5 and the coverage question at 7.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Check of design",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 4.1; 5.2.8
		new EmergencyLightingScheduleItem
		{
			// A row that cites two clauses keeps them in one ClauseNumber string joined by a
			// semicolon, here 4.1 and 5.2.8, rather than being split into two items.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "4.1; 5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the correct areas of the premises covered to meet the risk assessment?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 8; with the rows before and after it, three consecutive items share the
			// 5.2.8 clause, each asking a different coverage question.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are all hazards identified by the risk assessment covered?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			// The backslash escapes store literal double quote marks inside the question text, so
			// the saved string contains the quoted phrase with its quotes.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are there luminaires sited at the \"points of emphasis\"?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.2
		new EmergencyLightingScheduleItem
		{
			// Spacing question, DisplayOrder 10; the existing site schedule inserts an extra item
			// right after its copy of this row, which is why the two schedules' numbers diverge
			// from this point.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "5.2.2",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the spacing between luminaires compliant with the authenticated spacing or design data?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Escape sign question for clause 5.2.9, DisplayOrder 11 in this sequence.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "5.2.9",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the emergency exit signs and escape route direction signs correct and the locations of other safety signs to be illuminated under emergency conditions identified?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.1
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 12; the first row in this section whose clause sits in the 6.x range.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.1",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do all non-maintained luminaires operate on local final circuit failure?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.3 row at DisplayOrder 13; it uses the two-letter D,V function string, like the
		// opening rows.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.3",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is there illumination from at least two luminaires in each section of the escape route?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 14; the first question in this method with I,V, omitting the D that every
		// earlier non-heading row carries.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.4",
			EngineerFunction = "I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are luminaires at least 2 m above floor and avoiding smoke reservoirs?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Last question in the design section, DisplayOrder 15; its ClauseNumber again joins two
		// clauses with a semicolon.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "5.2.8.5; 5.2.8.6",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are additional luminaires located to cover toilets, lifts, plant rooms, etc. ?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Check of the quality of the system components and installation
		new EmergencyLightingScheduleItem
		{
			// Second heading, DisplayOrder 16, built the same way as the first: HideClause set,
			// clause and function strings empty.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Check of the quality of the system components and installation",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// First of three consecutive 6.7 questions, DisplayOrder 17 to 19, all with D,I,V.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do the luminaires conform to BS EN 60598-2-22?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 18; the question differs from the previous one only by covering converted
		// luminaires.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do any converted luminaires conform to BS EN 60598-2-22?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 19, the last of the three 6.7 rows.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do luminaires have a suitable degree of protection for their location?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 20; ClauseNumber uses the prefixed Clause 8 form, and the function string
		// is I,V.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "Clause 8",
			EngineerFunction = "I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Does the installation conform to the good practice defined in BS 7671?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 21, the last question before the Test facilities heading.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "8.2.12",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are any plugs or sockets protected against unauthorized use?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Header: Test facilities
		new EmergencyLightingScheduleItem
		{
			// Test facilities heading, DisplayOrder 22.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Test facilities",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// First of four consecutive 8.3.3 questions, DisplayOrder 23 to 26.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities suitable to test function and duration?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 24; same clause and function string as the row before, with a different
		// question.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities safe to operate and do not isolate a required service?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// DisplayOrder 25.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities clearly marked with their function?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 26, the last 8.3.3 row in this method.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "If an automatic test system is installed, does it conform to BS EN 62034?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 27; this clause 10.7 question carries D,V while the two 10.7 rows after
			// the final heading carry D,I,V.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,

			ClauseNumber = "10.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the responsible person trained and able to operate the test facilities and record the test results correctly?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Final acceptance to be conducted at completion
		new EmergencyLightingScheduleItem
		{
			// Final heading, DisplayOrder 28; HideClause is listed after CertificateType here, but
			// the item is otherwise shaped like the other three headings.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,

			HideClause = true,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Final acceptance to be conducted at completion",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 29; written with the prefixed Clause 12 form.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "Clause 12",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Does the system operate correctly when tested?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 30.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "10.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Has adequate documentation been provided to the user?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Last item built by this method, so 31 is the highest DisplayOrder it produces for this
		// certificate type.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations,
			ClauseNumber = "10.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the user aware of action they should take in the event of a test failure?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);
	}

	/// <summary>
	/// Builds 34 items for the existing site compliance certificate: the same sections and
	/// questions as the small installation method, under a different CertificateType, plus three
	/// extra questions (clause 10.3 after the spacing row, and clauses 8.2.1 and 7.2 in the
	/// components section). Because those rows take counter slots, every item from the 5.2.9 sign
	/// question onward has a higher DisplayOrder than its small installation counterpart.
	/// </summary>
	public static void SeedEmergencyLightingExistingSiteComplianceSchedules()
	{
		// The counter restarts at 0 in every method, so this schedule also begins at DisplayOrder
		// 1; rows from different schedules share DisplayOrder values and are told apart only by
		// CertificateType.
		int displayOrder = 0;

		// Clause 4.2
		new EmergencyLightingScheduleItem
		{
			// Every block in this method uses this CertificateType value; the first five rows
			// repeat the small installation rows one for one, with DisplayOrder 1 to 5.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "4.2",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are plans of the system available and correct?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 2; the first of the two 6.7 rows, as in the small installation
			// schedule.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Has the system been designed for the correct mode of operation category?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Has the system been designed for the correct emergency duration period?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 4, prefixed Clause 11 form, D,V.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "Clause 11",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is a completion certificate available with photometric design data?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "Clause 11",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is a test log book available and are the entries up to date?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Check of design
		new EmergencyLightingScheduleItem
		{
			// Check of design heading, DisplayOrder 6, the same position it has in the small
			// installation schedule.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Check of design",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 4.1; 5.2.8
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 7; numbers still match the small installation schedule up to the
			// spacing row at 10.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "4.1; 5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the correct areas of the premises covered to meet the risk assessment?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are all hazards identified by the risk assessment covered?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "5.2.8",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are there luminaires sited at the \"points of emphasis\"?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.2
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "5.2.2",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the spacing between luminaires compliant with the authenticated spacing or design data?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Clause 10.3
		new EmergencyLightingScheduleItem
		{
			// Present only in this schedule; it takes DisplayOrder 11, so the following sign
			// question moves from 11 in the small installation list to 12 here.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "10.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "If authenticated spacing data is not available for existing installations, are estimates attached and acceptable.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// DisplayOrder 12, one above the same question in the small installation schedule because
		// of the inserted 10.3 row.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "5.2.9",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the emergency exit signs and escape route direction signs correct and the locations of other safety signs to be illuminated under emergency conditions identified?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.1
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 13.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.1",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do all non-maintained luminaires operate on local final circuit failure?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 14.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.3",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is there illumination from at least two luminaires in each section of the escape route?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 15; I,V, as in the small installation copy of this row.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.4",
			EngineerFunction = "I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are luminaires at least 2 m above floor and avoiding smoke reservoirs?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// DisplayOrder 16, the last row of the design section.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "5.2.8.5; 5.2.8.6",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the additional luminaires located to cover toilets, lifts, plant rooms, etc. ?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Check of the quality of the system components and installation
		new EmergencyLightingScheduleItem
		{
			// Components heading at DisplayOrder 17, against 16 in the small installation
			// schedule.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Check of the quality of the system components and installation",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 18 to 20 for the three consecutive 6.7 rows starting here.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do the luminaires conform to BS EN 60598-2-22?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do any converted luminaires conform to BS EN 60598-2-22?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Do luminaires have a suitable degree of protection for their location?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 21, prefixed Clause 8, I,V.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "Clause 8",
			EngineerFunction = "I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Does the installation conform to the good practice defined in BS 7671?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Second row that exists only in this schedule, DisplayOrder 22; it pushes the plugs and
		// sockets question from 21 in the small installation list to 23 here.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.2.1",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "For centrally powered systems, is the wiring fire-resistant?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 23.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.2.12",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are any plugs or sockets protected against unauthorized use?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Third extra row, DisplayOrder 24; it follows 8.2.12 although its clause is 7.2, because
		// DisplayOrder follows the order of the blocks, not the clause value.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "7.2",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "If a central power supply unit is used, does it conform to BS EN 50171?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Header: Test facilities
		new EmergencyLightingScheduleItem
		{
			// Test facilities heading at DisplayOrder 25, three slots later than in the small
			// installation schedule, one slot for each extra row above.
			HideClause = true,
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Test facilities",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Four 8.3.3 rows follow, DisplayOrder 26 to 29.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities suitable to test function and duration?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities safe to operate and do not isolate a required service?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Are the test facilities clearly marked with their function?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.3
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "8.3.3",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "If an automatic test system is installed, does it conform to BS EN 62034?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 30; D,V, matching the same question in the small installation schedule.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "10.7",
			EngineerFunction = "D,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the responsible person trained and able to operate the test facilities and record the test results correctly?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Final acceptance to be conducted at completion
		new EmergencyLightingScheduleItem
		{
			// Final heading, DisplayOrder 31.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			HideClause = true,
			ClauseNumber = "",
			EngineerFunction = "",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Final acceptance to be conducted at completion",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 32.
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "Clause 12",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Does the system operate correctly when tested?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 33.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "10.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Has adequate documentation been provided to the user?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Last item for this certificate type, so 34 is the highest DisplayOrder produced here.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate,
			ClauseNumber = "10.7",
			EngineerFunction = "D,I,V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Is the user aware of action they should take in the event of a test failure?",
			DisplayOrder = ++displayOrder
		}.Save(true, true);
	}

	/// <summary>
	/// Builds 23 items for the periodic inspection certificate, DisplayOrder 1 to 23, with no
	/// heading rows. Every item uses EngineerFunction V and the Generic schedule type, and
	/// Recommendations holds statements to confirm rather than questions.
	/// </summary>
	public static void SeedEmergencyLightingPeriodicInspectionSchedules()
	{
		// Independent counter, again starting at 0, so this schedule's first row also gets
		// DisplayOrder 1.
		int displayOrder = 0;

		// Clause 4.2
		new EmergencyLightingScheduleItem
		{
			// Every block in this method uses this CertificateType value and the single-letter
			// function string V.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "4.2",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Plans are available and correct.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.5; 5.2.6
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 2; the long text, including its parenthetical note, is stored as one
			// Recommendations string exactly as written.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "5.2.5; 5.2.6",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Adequate illumination is provided under test conditions, for safe movement on escape routes and open areas (This can be checked by visual inspection and checking that the illumination from the luminaires is not obscured and that minimum design spacings have been met",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 4.2; 5.2.8
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 3; two clauses joined by a semicolon in one ClauseNumber.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "4.2; 5.2.8",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Luminaires correctly positioned and oriented as shown on the plans.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// This schedule writes the clause as a bare 11, where the other three methods use
			// Clause 11, so an exact string comparison across certificate types would not match
			// the two forms.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "11",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Original design still valid",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 5.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "5.3.3",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,

			Recommendations = "All escape route safety signs and other safety signs, such as fire fighting equipment location signs visible with the normal lighting extinguished.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 6.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "5.2.8",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Correct application and siting of emergency escape lighting.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 7.4
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 7.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "7.4",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Luminaires conform to BS EN 60598-2-22.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 8.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "6.7",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Luminaires have an appropriate Ingress Protection rating for their location.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 9; the clause is a bare 8 here, where the completion and existing site
			// schedules write Clause 8.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Wiring systems comply with the requirements of BS 7671.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 10; begins a run of wiring rows for clauses 8.2, 8.2.6 and 8.2.12.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8.2",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Fire protection of central wiring systems satisfactory (including cable supports).",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2.6
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 11.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8.2.6",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Emergency escape lighting circuits correctly segregated from other supplies.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2.12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 12.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8.2.12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Wiring to emergency lighting supply power sources in a fixed installation, where a specialist plug and socket arrangement is used, is protected against unauthorised interference.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 13; a single 8.3.3 row here, where the small installation and existing
			// site schedules have four.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8.3.3",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "A sufficient number of suitable located test facilities are provided.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.5
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 14.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "8.3.5",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Central power system output voltage range is compatible with the supply voltage range of the luminaires, taking into account supply cable voltage drop.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.6
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 15.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "10.6",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Instructions for operation and maintenance are avaialable.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 16; the second row with ClauseNumber 11 in this method, three slots
			// after nothing else but 12 rows after the first.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "11",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Test records in the log book complete and satisfactory.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.6; 10.7; 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 17; three clauses share one ClauseNumber string.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "10.6; 10.7; 11",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Instructions together with a suitable log book showing a satisfactory commissioning test available for use by the building occupier.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 18; first of three rows in this method with ClauseNumber 12.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Luminaires tested found to operate for their full rated duration.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// DisplayOrder 19; same clause as the row above.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Luminaires clean and undamaged with lamps in good condition.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.7; 13
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 20.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "10.7; 13",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Building occupier and their staff trained on suitable maintenance, testing and operating procedures, or a current maintenance contract is in place.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 13.3.2
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 21.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "13.3.2",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Evidence of servicing of Central Battery System (in line with manufacturer's procedures): in-house or current maintenance contract is in place.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 13.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 22.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "13.3.3",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "Evidence of servicing of Standby Generator System (in line with manufacturer's procedures); in-house or current maintenance contract is in place.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// Last item for this certificate type, DisplayOrder 23; the third row filed under
			// clause 12, placed after the 13.x rows because block order alone sets the sequence.
			CertificateType = CertificateType.EmergencyLightingPeriodInspectionCertificate,
			ClauseNumber = "12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Generic,
			Recommendations = "After test, each luminaire charging indicator operates correctly.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);
	}

	public static void SeedEmergencyLightingCompletionOfLargeInstallationSchedules()
	{
		// One counter runs across all three deviation-type runs and never resets between them, so
		// the first Installation row gets 28, not 1; the grouping comes from
		// EmergencyLightingDeviationType, not from the numbering.
		int displayOrder = 0;

		// Clause 4.2
		new EmergencyLightingScheduleItem
		{
			// Every block in this method uses this CertificateType value; this first Design row
			// gets DisplayOrder 1.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "4.2",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Accurate plans available showing escape routes, file alarm control panel, call points and fire extinguishers.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.9
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 2.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.9",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Escape route signs in accordance with BS EN ISO 7010 and BS 5499-4 and other safety signs in accordance with BS EN ISO 7010 and BS 5499-10, clearly identifiable and adequately illuminated.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 3.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.7",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "The luminaires conform to BS EN 60598-2-22.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);


		// Heading at DisplayOrder 4 marked with IsHeader instead of HideClause; unlike the
		// HideClause headings it keeps a real ClauseNumber and function string, and the twelve
		// lettered rows a) to l) that follow take DisplayOrder 5 to 16.
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			IsHeader = true,
			ClauseNumber = "5.2.8.1",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Luminaires located at following positions: (NOTE Near means within 2m horizontally)",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 a)
		new EmergencyLightingScheduleItem
		{
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 a)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "At each exit door intended to be used in an emergency.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 b)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 6.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 b)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near stairs so each tread receives direct light.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 c)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 7.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 c)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near any other change in level.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 d)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 8.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 d)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Externally illuminated escape route signs, escape route direction signs and other safety signs needing to be illuminated under emergency lighting conditions.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 e)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 9.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 e)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "At each change of direction.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 f)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 10.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 f)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "At intersections of corridors.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 g)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 11.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 g)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near to each final exit and outside the building to a place of safety.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 h)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 12.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 h)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near each first aid post.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 i)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 13.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 i)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near each piece of fire-fighting equipment and call point.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 j)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 14.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 j)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near escape equipment provided for disable people.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 k)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 15.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 k)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near refuges and call points, including include two-way communication systems and disabled toilet alarm call position.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.1 l)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 16, the last lettered row under the first IsHeader heading.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.1 l)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Near manual release controls provided to release electronically locked doors.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 17, an ordinary row between the two IsHeader headings.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.3",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Each room (open area) and escape route has visible light from at least two emergency luminaires.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8
		new EmergencyLightingScheduleItem
		{
			// Second IsHeader heading, DisplayOrder 18; the five lettered rows after it take 19 to
			// 23.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			IsHeader = true,
			ClauseNumber = "5.2.8",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Additional emergency lighting provided where needed to illuminate:",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.3 a)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 19.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.3 a)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Evacuation lift cars",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.4 b)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 20.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.4 b)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Moving stairways and walkways",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.5 c)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 21.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.5 c)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Toilet facilities larger than 8 m2 floor area or without borrowed light, and those for use by disabled people.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.6 d)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 22.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.6 d)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Motor generator, control, plant and switch rooms.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.8.7 e)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 23.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.8.7 e)",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Covered car parks.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 24; the comma that opens the DisplayOrder line is only layout, and the
			// initializer sets the same members as every other block.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.7.3",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "Design duration adequate for the application."
			, DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.6; 10.7; Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 25; the Verification run repeats this ClauseNumber at 52, and only the
			// deviation type and DisplayOrder separate the two rows.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "10.6; 10.7; Clause 11",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,

			Recommendations = "Operation and maintenance instructions and a suitable log book produced for retention and use by the building occupier.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.5; 5.2.6; 5.2.7
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 26.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.5; 5.2.6; 5.2.7",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "At least the minimum illuminance provided for escape routes, open areas and high risk task areas.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.3.2
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 27, the last Design row.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.3.2",
			EngineerFunction = "D",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Design,
			Recommendations = "At least the minimum illuminance provided for emergency safety lighting.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6
		new EmergencyLightingScheduleItem
		{
			// First Installation row, DisplayOrder 28; from here to 40 EngineerFunction is I.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 6",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "The system installed conforms to the agreed design.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.1
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 29.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.1",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "All non-maintained luminaires fed or controlled by the final circuit supply of their local normal mains lighting.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.4
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 30; first of two consecutive 6.4 rows.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.4",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Luminaires mounted at least 2m above the floor.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.4
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 31.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.4",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Luminaires mounted at a suitable height to avoid being located in smoke reservoirs or other likely area of smoke accumulation.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.9
		new EmergencyLightingScheduleItem
		{
			// Third IsHeader heading, DisplayOrder 32; IsHeader is listed after EngineerFunction
			// here but the row is shaped like the two Design headings, and rows a) and b) follow
			// at 33 and 34.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.9",
			EngineerFunction = "I",
			IsHeader = true,
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Safety signs provided as follows:",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.9.1 a)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 33.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.9.1 a)",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Escape route signs in accordance with BS EN ISO 7010 and BS 5499-4, adequately illuminated and identifiable.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.9.2 b)
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 34.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.9.2 b)",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Other safety signs in accordance with BS EN ISO 7010 and BS 5499-10, adequately illuminated and identifiable.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 35.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.2",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "The wiring of central power systems has adequate fire protection and is appropriately sized.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.5
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 36.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.3.5",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "Output voltage range of the central power system is compatible with the supply voltage range of the luminaries, taking into account supply cable voltage drop.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2.12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 37.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.2.12",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "All plugs and sockets protected against unauthorized use.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 38.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "The system has suitable and appropriate testing facilities for the specific site.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 39.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 11",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "The equipment manufacturers' installation and verification procedures satisfactorily completed.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8
		new EmergencyLightingScheduleItem
		{
			// Last Installation row, DisplayOrder 40.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 8",
			EngineerFunction = "I",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Installation,
			Recommendations = "The system conforms to BS 7671.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 4.2
		new EmergencyLightingScheduleItem
		{
			// First Verification row, DisplayOrder 41; clause 4.2 also opens the Design run at 1,
			// and the two rows differ in deviation type, function letter and wording.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "4.2",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Plans available and correct.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.3.3
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 42.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.3.3",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "System has a suitable test facility for the application.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5.2.9
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 43.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "5.2.9",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "All escape route safety signs and fire-fighting equipment location signs, and other safety signs identified from risk assessment, visible with the normal lighting extinguished.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 5
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 44.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 5",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Luminaires correctly positioned and oriented as shown on the plans.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7.1
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 45; first of two consecutive 6.7.1 rows.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.7.1",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Luminaires conform to BS EN 60598-2-22.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6.7.1
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 46.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "6.7.1",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Luminaires have an appropriate category of protection against ingress of moisture or foreign bodies for their location as specified in the system design.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 47; first of three consecutive Clause 12 rows.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Luminaires tested and found to operate for their full rated duration.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 48.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Under test conditions, adequate illumination provided for safe movement on the escape route and the open areas, paths under emergency safety lighting, and operations within high risk task areas (NOTE this can be checked by visual inspection and checking that the illumination from the luminaires is not obscured and that minimum design spacings have been met.).",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 49.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "After test, the charging indicators operate correctly.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 50.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.2",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Fire protection of central wiring systems satisfactory.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 8.2.6
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 51.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "8.2.6",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,
			Recommendations = "Emergency circuits correctly segregated from other supplies.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.6; 10.7; Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 52; same ClauseNumber as the Design row at 25.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "10.6; 10.7; Clause 11",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Operation and maintenance instructions together with a suitable log book showing a satisfactory verification test provided for retention and use by the building occupier.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Header: Additional recommendations for verification of an existing installation
		new EmergencyLightingScheduleItem
		{
			// HideClause heading at DisplayOrder 53; unlike the headings in the small installation
			// and existing site schedules it keeps EngineerFunction V and the Verification type,
			// so it belongs to the Verification run.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			HideClause = true,
			ClauseNumber = "",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Additional recommendations for verification of an existing installation",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 10.7 and Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 54; this ClauseNumber joins its two clauses with the word and instead
			// of a semicolon.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "10.7 and Clause 12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Building occupier and their staff trained on suitable maintenance, testing and operating procedures, or a suitable maintenance contract agreed.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 11
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 55.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 11",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Test records in the log book complete and satisfactory.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 12
		new EmergencyLightingScheduleItem
		{
			// DisplayOrder 56.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 12",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Luminaires clean and undamaged with lamps in good condition.",
			DisplayOrder = ++displayOrder
		}.Save(true, true);

		// Clause 6
		new EmergencyLightingScheduleItem
		{
			// Last item for this certificate type, DisplayOrder 57.
			CertificateType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations,
			ClauseNumber = "Clause 6",
			EngineerFunction = "V",
			EmergencyLightingDeviationType = Enums.EmergencyLightingScheduleType.Verification,

			Recommendations = "Original design still valid (NOTE if the original design is not available this needs to be recorded as a deviation.).",
			DisplayOrder = ++displayOrder
		}.Save(true, true);
	}
}
