/*
 * Replaces each operation's data-contract serializer behavior with this subclass. Whenever WCF
 * asks it for a serializer, it first appends the operation's declared known types to the list it
 * passes on. ServiceWrapper calls Apply before CreateChannel, and KactusAppServer.Iniciar calls it
 * before host.Open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono's WCF drops [ServiceKnownType] on synchronous operations: this serializer adds each operation's KnownTypes again.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The caller's list is changed in place, and types already in it are appended again
            // rather than skipped.
            foreach (Type knownType in this.operation.KnownTypes)
                knownTypes.Add(knownType);
            return base.CreateSerializer(type, name, ns, knownTypes);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                // The stock behavior is removed first, so the operation ends up with this subclass
                // alone and not two serializer behaviors.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
