// Stand-in for the DevExpress.Persistent.BaseImpl business classes (model differences, contacts, tasks).
using System;
using System.Text.RegularExpressions;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    // A stored application model difference (layout and customizations) of a user and context.
    public class ModelDifference : BaseObject
    {
        public ModelDifference(Session session)
            : base(session)
        {
        }

        // Public fields, as the maker's update service copies the fields of an object.
        public string UserId;
        public string ContextId;
        public int Version;
        /// <summary>
        /// XAF's ModelDifference keeps its XML in an Aspects collection of ModelDifferenceAspect
        /// objects, one per aspect, behind properties; here a single Xml field holds it all.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        public string Xml;
    }

    public class Country : BaseObject
    {
        private string name;

        public Country(Session session)
            : base(session)
        {
        }

        public string Name
        {
            get { return name; }
            set { SetPropertyValue("Name", ref name, value); }
        }
    }

    public class Address : BaseObject
    {
        private static string fullAddressFormat = "{Street}, {City}, {Country}";
        private string street;
        private string city;
        private Country country;

        public Address(Session session)
            : base(session)
        {
        }

        public static string FullAddressPersistentAlias { get; private set; }

        // Sets how FullAddress is written: property names in braces stand for their values.
        public static void SetFullAddressFormat(string format, string persistentAlias)
        {
            fullAddressFormat = format;
            FullAddressPersistentAlias = persistentAlias;
        }

        public string Street
        {
            get { return street; }
            set { SetPropertyValue("Street", ref street, value); }
        }

        public string City
        {
            get { return city; }
            set { SetPropertyValue("City", ref city, value); }
        }

        public Country Country
        {
            get { return country; }
            set { SetPropertyValue("Country", ref country, value); }
        }

        public string FullAddress
        {
            get
            {
                // Only a single property name in braces is replaced, by Convert.ToString of its
                // value; a member path such as {Country.Name} does not match \w+ and stays as
                // written, unlike XAF's ObjectFormatter, which follows member paths.
                return Regex.Replace(fullAddressFormat ?? string.Empty, @"\{(\w+)\}", m =>
                {
                    var property = GetType().GetProperty(m.Groups[1].Value);
                    return Convert.ToString(property == null ? null : property.GetValue(this, null));
                });
            }
        }
    }

    // A person or organization with phone numbers.
    public abstract class Party : BaseObject
    {
        protected Party(Session session)
            : base(session)
        {
        }

        [Association("Party-PhoneNumbers")]
        [Aggregated]
        public XPCollection<PhoneNumber> PhoneNumbers
        {
            get { return GetCollection<PhoneNumber>("PhoneNumbers"); }
        }
    }

    public class Person : Party
    {
        private string firstName;
        private string lastName;

        public Person(Session session)
            : base(session)
        {
        }

        public string FirstName
        {
            get { return firstName; }
            set { SetPropertyValue("FirstName", ref firstName, value); }
        }

        public string LastName
        {
            get { return lastName; }
            set { SetPropertyValue("LastName", ref lastName, value); }
        }
    }

    public class PhoneNumber : BaseObject
    {
        private string number;
        private Party party;

        public PhoneNumber(Session session)
            : base(session)
        {
        }

        public string Number
        {
            get { return number; }
            set { SetPropertyValue("Number", ref number, value); }
        }

        [Association("Party-PhoneNumbers")]
        public Party Party
        {
            get { return party; }
            set { SetPropertyValue("Party", ref party, value); }
        }
    }

    public class Task : BaseObject
    {
        private string subject;
        private DateTime dueDate;

        public Task(Session session)
            : base(session)
        {
        }

        public string Subject
        {
            get { return subject; }
            set { SetPropertyValue("Subject", ref subject, value); }
        }

        public DateTime DueDate
        {
            get { return dueDate; }
            set { SetPropertyValue("DueDate", ref dueDate, value); }
        }
    }
}
