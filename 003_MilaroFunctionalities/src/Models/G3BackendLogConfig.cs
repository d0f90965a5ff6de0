/*
 * Backend log sending settings with defaults: sending on, array size 2, a 10-minute threshold, a
 * local API URL and a timeout of 30000.
 */
namespace Milaro.Functionalities.Models;

public class G3BackendLogConfig
{
    public bool SendLogs { get; set; } = true;
    public int G3BackendLogArraySize { get; set; } = 2;
    public int G3BackendLogTimeThresholdInMinutes { get; set; } = 10;
    public string G3BackendLogApiUrl { get; set; } = "http://localhost:8080/api/log";
    public int G3BackendLogTimeout { get; set; } = 30000;
}
