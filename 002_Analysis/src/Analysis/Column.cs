/*
 * Names 26 columns as Slot01 through Slot26, numbered 1 to 26.
 */
namespace Analysis
{
    public enum Column
    {
        /// <summary>
        /// Numbering starts at 1, so 0, the default of an unset Column, matches no member.
        /// </summary>
        Slot01 = 1,
        Slot02,
        Slot03,
        Slot04,
        Slot05,
        Slot06,
        Slot07,
        Slot08,
        Slot09,
        Slot10,
        Slot11,
        Slot12,
        Slot13,
        Slot14,
        Slot15,
        Slot16,
        Slot17,
        Slot18,
        Slot19,
        Slot20,
        Slot21,
        Slot22,
        Slot23,
        Slot24,
        Slot25,
        Slot26
    }
}
