/*
 * Shapes for an availability lookup. The search model takes optometrist IDs, a branch, and a start
 * and end given as strings. The result groups per-person entries into OPTOMETRISTS and DISPENSERS,
 * and each entry has lists of start and end time blocks.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class AppointmentsAvailabilitiesModel
    {
        public List<OptometristAvailabilityModel> OPTOMETRISTS { get; set; }
        public List<OptometristAvailabilityModel> DISPENSERS { get; set; }
    }

    public class OptometristAvailabilityModel
    {
        public long ID { get; set; }
        public string GIVEN_NAME { get; set; }
        public string SURNAME { get; set; }
        public List<AvailableTimeBlock> AVAILABLE_TIMEBLOCKS { get; set; }
        public List<AvailableTimeBlock> SCHEDULE { get; set; }
    }

    public class AvailableTimeBlock
    {
        public DateTime? STARTDATETIME { get; set; }
        public DateTime? ENDDATETIME { get; set; }
    }

    public class AppointmentsAvailabilitySearchModel
    {
        /// <summary>
        /// Starts as an empty list, so callers can add IDs without a null check even when none were
        /// supplied.
        /// </summary>
        public List<long> OPTOMETRIST_IDS { get; set; } = new List<long>();
        public string BRANCH_IDENTIFIER { get; set; }
        public string STARTDATETIME { get; set; }
        public string ENDDATETIME { get; set; }

    }
}
