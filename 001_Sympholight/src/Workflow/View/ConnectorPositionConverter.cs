using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Gives the point of the workflow content where a wire meets a connector: on the left edge of
    /// its block for an input, on the right edge for an output, at the middle of the connector's
    /// row (data ports first, then event ports, as the workflow editor view lays them out). The
    /// first value is the connector, the others are its block's X and Y, bound so the point
    /// follows the block; the parameter "X" or "Y" picks the coordinate.
    /// </summary>
    public sealed class ConnectorPositionConverter : IMultiValueConverter
    {
        public const double BlockWidth = 160;
        public const double HeaderHeight = 21;
        public const double RowHeight = 18;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ConnectorViewModel connector = values[0] as ConnectorViewModel;
            if (connector == null)
                return 0d;
            BlockViewModel block = connector.Owner;
            bool isInput = connector.Type == ConnectorType.PortInputData;
            if ((string)parameter == "X")
                return isInput ? block.X : block.X + BlockWidth;
            IList<ConnectorViewModel> data = isInput ? block.InputDataConnectors : block.OutputDataConnectors;
            IList<ConnectorViewModel> events = isInput ? block.InputEventConnectors : block.OutputEventConnectors;
            int row = data.Contains(connector) ? data.IndexOf(connector) : data.Count + events.IndexOf(connector);
            return block.Y + HeaderHeight + row * RowHeight + RowHeight / 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
