/*
 * Success is 0, so a default status reads as Success; NoSolution is the single flag bit.
 */
using System;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    [Flags]
    public enum SolverResultStatusesDto
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        NoSolution = 1,
    }
}
