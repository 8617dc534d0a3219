/*
 * Result record with a Guid id, calculator id and name, title, description and component
 * percentages.
 */
using System;
using System.Collections.Generic;

namespace AdmixtureStudio
{
    public class CalculatorResult
    {

        public Guid ResultId { get; set; }
        public string CalculatorId { get; set; }
        public string CalculatorName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public List<CalculatorComponentResult> ComponentResult { get; set; }
    }
}
