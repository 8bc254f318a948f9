/*
 * Five MQTT value kinds; String is 0 and so the default.
 */
namespace Sympholight.Workflow.ViewModel
{
    public enum MqttValueType
    {
        String,
        Bool,
        Int64,
        Double,
        DateTime
    }
}
