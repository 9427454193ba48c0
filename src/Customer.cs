/*
 * Holds a customer's contact details and a separate set of job-site fields, and serializes them to
 * XML for the host. The customer is wrapped in a root element named "Products" that contains a
 * single Customer element.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TalraVan
{
    /// <summary>
    /// The root element is named "Products" even though it holds a customer, so the output is
    /// &lt;Products&gt;&lt;Customer&gt;…&lt;/Customer&gt;&lt;/Products&gt;.
    /// </summary>
    [XmlRoot("Products")]
    public class DesktopCustomerRoot
    {
        public DesktopCustomer Customer { get; set; }
    }

    public class DesktopCustomer
    {
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string JobName { get; set; }
        public string JobFirstName { get; set; }
        public string JobAddressLine1 { get; set; }
        public string JobAddressLine2 { get; set; }
        public string JobCity { get; set; }
        public string JobState { get; set; }
        public string JobPostalCode { get; set; }
        public string JobRegion { get; set; }
        public string JobCountry { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string JobEmail { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string LinkedCustomerID { get; set; }
        public string LinkedCustomerSource { get; set; }
        public string Salesperson { get; set; }
        public string Salesperson2 { get; set; }
        public string JobNumber { get; set; }

        /// <summary>
        /// Name "Smith" with FirstName "Ann" gives "Smith, Ann"; a blank Name returns FirstName as
        /// is, which may be null.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(Name))
                if (string.IsNullOrWhiteSpace(FirstName))
                    return Name;
                else
                    return Name + ", " + FirstName;
            else
                return FirstName;
        }

        /// <summary>
        /// XmlSerializer writes each public property as a child element and leaves out properties
        /// whose value is null.
        /// </summary>
        internal string ToXML()
        {
            DesktopCustomerRoot root = new DesktopCustomerRoot();
            root.Customer = this;

            XmlSerializer serializer = new XmlSerializer(typeof(DesktopCustomerRoot));
            // A StringWriter makes the XML declaration state utf-16 as its encoding.
            using (StringWriter writer = new StringWriter(new StringBuilder()))
            {
                serializer.Serialize(writer, root);
                return writer.ToString();
            }
        }
    }
}
