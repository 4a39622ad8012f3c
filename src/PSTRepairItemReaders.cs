using System;
using System.Collections.Generic;
using Aspose.Email;

namespace PSTRepairWizard
{
    public class PSTRepairEmailAttachments
    {
        public byte[] GetAttachmentData() { throw new NotImplementedException(); }
        public string GetAttachmentFileName() { throw new NotImplementedException(); }
    }

    public class PSTRepairEmailItemsReader
    {
        public PSTRepairEmailItemsReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) { throw new NotImplementedException(); }
        public MailAddressCollection GetTo() { throw new NotImplementedException(); }
        public MailAddressCollection GetCC() { throw new NotImplementedException(); }
        public MailAddressCollection GetBCC() { throw new NotImplementedException(); }
        public MailAddress GetFrom() { throw new NotImplementedException(); }
        public string GetEmailSubject() { throw new NotImplementedException(); }
        public string GetTextBody() { throw new NotImplementedException(); }
        public string GetHTMLBody() { throw new NotImplementedException(); }
        public string GetRTFBody() { throw new NotImplementedException(); }
        public string GetSentTime() { throw new NotImplementedException(); }
        public List<PSTRepairEmailAttachments> GetAttachments() { throw new NotImplementedException(); }
    }

    public class PSTRepairAppointmentReader
    {
        public PSTRepairAppointmentReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) { throw new NotImplementedException(); }
        public string GetAppointmentSubject { get; }
        public string GetAppointmentNotes { get; }
        public string GetAppointmentLocation { get; }
        public string GetAppointmentStartDate { get; }
        public string GetAppointmentEndDate { get; }
    }

    public class PSTRepairContactReader
    {
        public PSTRepairContactReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) { throw new NotImplementedException(); }
        public string AssistantName, AssistantTelephoneNumber, Business2TelephoneNumber, BusinessAddress, BusinessAddressCountry, BusinessAddressPostalCode,
            BusinessAddressPostOfficeBox, BusinessAddressState, BusinessAddressStreet, BusinessFaxNumber, BusinessHomePage, BusinessTelephoneNumber,
            CallbackTelephoneNumber, CarTelephoneNumber, Children, Companies, CompanyMainTelephoneNumber, CompanyName, Department, Email1Address,
            Email2Address, Email3Address, FirstName, FullName, Hobby, Home2TelephoneNumber, HomeAddress, HomeAddressCity, HomeAddressCountry,
            HomeAddressPostalCode, HomeAddressPostOfficeBox, HomeAddressState, HomeAddressStreet, HomeFaxNumber, HomeTelephoneNumber, ISDNNumber,
            JobTitle, LastName, ManagerName, MiddleName, MobileTelephoneNumber, NickName, OfficeLocation, OtherAddress, OtherAddressCity,
            OtherAddressCountry, OtherAddressPostalCode, OtherAddressPostOfficeBox, OtherAddressState, OtherAddressStreet, OtherTelephoneNumber,
            PagerNumber, PersonalHomePage, PrimaryTelephoneNumber, Profession, RadioTelephoneNumber, Spouse, Subject, TelexNumber, TTYTDDTelephoneNumber;
    }
}
