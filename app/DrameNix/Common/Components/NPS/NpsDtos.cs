// Stands in for the NPS survey's data types, which no part holds: the question and the survey
// response that the server returns (read by Newtonsoft, names matched without case), and the
// result NpsService hands the view model, written from NpsService and NpsViewModel.
namespace DrameNix.Common.Components.NPS
{
    public class NPSQuestionDTO
    {
        public int Id { get; set; }

        public string NpsQuestion { get; set; }
    }

    public class NPSResponseDTO
    {
        public long NpsQuestionId { get; set; }

        public int? NpsScore { get; set; }

        public NpsSurveyStatus Response { get; set; }
    }

    public class InitialiseNpsSurveyResult
    {
        public bool Success { get; set; }

        public string Question { get; set; }
    }
}
