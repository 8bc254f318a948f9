/*
 * Identifies the six columns of the RDM device tree.
 */
namespace Sympholight.Rdm.ViewModel
{
    public enum RdmTreeColumn
    {
        Topology,

        Label,

        Manufacturer,

        DmxAddress,

        SensorCount,

        Personality,
    }
}
