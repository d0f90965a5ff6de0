/*
 * Data shapes for log entries, every field a string. The array wrapper starts with ten null slots
 * in data.
 */
using Milaro.Core.TorleNix.Dto;

namespace Milaro.Core.TorleNix.Dto
{
    public class LogDataArrayDto {
	    public LogDataDto[] data = new LogDataDto[10];

    }

    public class LogDataDto {
        public string sourceName
        { get; set; }
        public string level
        {get;set;}
        public string fileName
        {get;set;}
        public string message
        {get;set;}
        public string timestamp
        {get;set;}
    }

}
