// Does the host's part for the plug-in: creates VeltalixOrderService, hands it an
// ImplementationDataObject and prints what the operation named on the command line returns.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using MarsFramework.Entities;
using MarsFramework.Interfaces;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // GetMethod returns null for a name that IOrderImpl does not declare and when no
            // argument is given. IOrderImpl declares no EncryptTaxIDCPFNumber, so that name also
            // leaves operation null and is handled on its own below.
            MethodInfo operation = args.Length == 0 ? null : typeof(IOrderImpl).GetMethod(args[0]);
            // The run goes on only with a name IOrderImpl declares, or with
            // "EncryptTaxIDCPFNumber" plus a value. For example, "EncryptTaxIDCPFNumber" with no
            // value, or "Foo x", exits with code 2.
            if (operation == null && (args.Length < 2 || args[0] != "EncryptTaxIDCPFNumber"))
            {
                Console.Error.WriteLine("usage: Example.exe SubmitOrders FILE | EncryptTaxIDCPFNumber VALUE | one of the other IOrderImpl operations");
                return 2;
            }
            ApplicationData appData = new ApplicationData();
            appData.attributes.Add("ProgramId", "EXAMPLE-PROGRAM");
            appData.attributes.Add("ClientIdentifier", "EXAMPLE-CLIENT");
            using (Veltalix.VeltalixOrderService service = new Veltalix.VeltalixOrderService())
            {
                // Past the check above, a null operation can only mean EncryptTaxIDCPFNumber with
                // its value in args[1].
                if (operation == null)
                {
                    Console.WriteLine(service.EncryptTaxIDCPFNumber(args[1], appData));
                    return 0;
                }
                // Each operation's options type is named as its result type, with SearchOptions for SearchResult.
                Type optionsType = operation.ReturnType.Assembly.GetType(operation.ReturnType.FullName.Replace("SearchResult", "SearchOptions"));
                ImplementationDataObject data = new ImplementationDataObject();
                // Only SubmitOrders reads its options from the XML file in args[1]. Every other
                // operation gets a new, empty instance of its options type. For example,
                // GetOrderStatus gets an OrderStatusSearchOptions.
                data.MethodData = args[0] == "SubmitOrders" ? new XmlSerializer(optionsType).Deserialize(File.OpenRead(args[1])) : Activator.CreateInstance(optionsType);
                data.appData = appData;
                // New Guids on each run, so no two runs share a TransactionID or EventID.
                data.iEvent = new Maritz.MMS.Entities.Performance.MMSEvent { TransactionID = Guid.NewGuid(), EventID = Guid.NewGuid(), ClientName = "Example", StartDateTime = DateTime.Now };
                // Invoke calls the operation on the service. An exception thrown inside it comes
                // back wrapped in a TargetInvocationException.
                object result = operation.Invoke(service, new object[] { data });
                // The serializer is built for the result's runtime type, so fields of the derived
                // result, such as orderEntryResponses, are printed too.
                new XmlSerializer(result.GetType()).Serialize(Console.Out, result);
                Console.WriteLine();
            }
            return 0;
        }
    }
}
