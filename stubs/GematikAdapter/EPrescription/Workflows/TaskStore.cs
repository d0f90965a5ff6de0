// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the
// e-prescription service kept in memory - tasks with their access codes, secrets, receipts and
// charge items.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using GematikAdapter.Core.Exceptions;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.EPrescription.Prescription;
using GematikAdapter.TiCommunication.Implementation;

namespace GematikAdapter.EPrescription.Workflows;

internal class TaskStore(LocalCard card)
{
    private enum Status { Ready, InProgress, Completed, Cancelled }

    private class ErxTask
    {
        public string PrescriptionId;
        public string AccessCode;
        public string Kvnr;
        public byte[] SignedPrescription;
        public Status Status;
        public string Secret;
        public string Receipt;
        public string ChargeItem;
    }

    private readonly Dictionary<string, ErxTask> _tasks = new();

    /// <summary>
    /// Tokens ("Task/{id}/$accept?ac={code}", as a JSON array) of the KVNR's ready tasks. There is no
    /// prescriber here: a KVNR that has no ready task gets one new task first.
    /// </summary>
    public string FetchTokens(FetchTokensRequest request)
    {
        if (string.IsNullOrEmpty(request.VerificationProof))
            throw new HttpBaseException(HttpStatusCode.Forbidden, "No proof of presence of the insurance card");
        if (string.IsNullOrEmpty(request.Kvnr))
            throw new HttpBaseException(HttpStatusCode.BadRequest, "No KVNR given");

        lock (_tasks)
        {
            bool IsReadyForKvnr(ErxTask task) => task.Kvnr == request.Kvnr && task.Status == Status.Ready;

            if (!_tasks.Values.Any(IsReadyForKvnr))
            {
                string prescriptionId;
                do
                {
                    // The last two digits are random in this stub, whereas a real e-prescription
                    // ID ends in two check digits computed over the rest under ISO 7064 MOD 97-10,
                    // so an ID made here can fail a checksum test.
                    prescriptionId = $"160.{Digits(3)}.{Digits(3)}.{Digits(3)}.{Digits(3)}.{Digits(2)}";
                } while (_tasks.ContainsKey(prescriptionId));

                Add(prescriptionId, RandomNumberGenerator.GetHexString(64, true), request.Kvnr);
            }

            return JsonSerializer.Serialize(_tasks.Values.Where(IsReadyForKvnr)
                .Select(task => $"Task/{task.PrescriptionId}/$accept?ac={task.AccessCode}"));
        }
    }

    /// <summary>
    /// Returns a bundle of the task (now in-progress, carrying the new secret) and the signed
    /// prescription. An unknown id is taken as a prescription not seen before: it is created with the
    /// given access code.
    /// </summary>
    public string Accept(AcceptRequest request)
    {
        lock (_tasks)
        {
            if (!_tasks.TryGetValue(request.PrescriptionId, out var task))
                task = Add(request.PrescriptionId, request.AccessCode, null);
            if (task.AccessCode != request.AccessCode)
                throw new HttpBaseException(HttpStatusCode.Forbidden, $"Wrong access code for task {task.PrescriptionId}");
            ExpectStatus(task, Status.Ready);

            task.Secret = RandomNumberGenerator.GetHexString(64, true);
            task.Status = Status.InProgress;
            return Fhir.Element("Bundle",
                Fhir.Value("type", "collection"),
                Fhir.Entry(TaskXml(task)),
                Fhir.Entry(Fhir.Binary("application/pkcs7-mime", task.SignedPrescription))).ToString();
        }
    }

    /// <summary>Gives the task back: ready again, the secret void.</summary>
    public string Reject(RejectRequest request)
    {
        lock (_tasks)
        {
            var task = FindWithSecret(request.PrescriptionId, request.Secret, Status.InProgress);
            task.Secret = null;
            task.Status = Status.Ready;
            return TaskXml(task).ToString();
        }
    }

    public string Abort(AbortRequest request)
    {
        lock (_tasks)
        {
            var task = FindWithSecret(request.PrescriptionId, request.Secret, Status.InProgress);
            task.Status = Status.Cancelled;
            return TaskXml(task).ToString();
        }
    }

    /// <summary>Completes the task and returns its receipt, which holds the SHA-256 of the dispense data.</summary>
    public string Close(CloseRequest request)
    {
        lock (_tasks)
        {
            var task = FindWithSecret(request.PrescriptionId, request.Secret, Status.InProgress);
            task.Status = Status.Completed;
            task.Receipt = Fhir.Element("Bundle",
                Fhir.Identifier(Fhir.PrescriptionIdSystem, task.PrescriptionId),
                Fhir.Value("type", "document"),
                Fhir.Value("timestamp", Fhir.Now()),
                Fhir.Entry(Fhir.Element("Composition",
                    Fhir.Value("status", "final"),
                    string.IsNullOrEmpty(request.TelematikId)
                        ? null
                        : Fhir.Element("author", Fhir.Identifier(Fhir.TelematikIdSystem, request.TelematikId)))),
                Fhir.Entry(Fhir.Binary("application/octet-stream",
                    SHA256.HashData(Encoding.UTF8.GetBytes(request.DispenseData ?? ""))))).ToString();
            return task.Receipt;
        }
    }

    public string Receipt(ReceiptRequest request)
    {
        lock (_tasks)
        {
            return FindWithSecret(request.TaskId, request.Secret, Status.Completed).Receipt;
        }
    }

    /// <summary>Adds the charge item of a completed task; it is then read and changed with the task's access code.</summary>
    public string AddChargeItem(ChargeItemAddRequest request)
    {
        lock (_tasks)
        {
            var task = FindWithSecret(request.TaskId, request.Secret, Status.Completed);
            if (task.ChargeItem != null)
                throw new HttpBaseException(HttpStatusCode.Conflict, $"Task {task.PrescriptionId} already has a charge item");
            task.ChargeItem = request.ChargeItem;
            return ChargeItemXml(task);
        }
    }

    public string EditChargeItem(ChargeItemEditRequest request)
    {
        lock (_tasks)
        {
            var task = FindChargeItem(request.PrescriptionId, request.AccessCode);
            task.ChargeItem = request.ChargeItem;
            return ChargeItemXml(task);
        }
    }

    public string GetChargeItem(ChargeItemGetRequest request)
    {
        lock (_tasks)
        {
            return ChargeItemXml(FindChargeItem(request.PrescriptionId, request.AccessCode));
        }
    }

    private ErxTask Add(string prescriptionId, string accessCode, string kvnr)
    {
        var task = new ErxTask
        {
            PrescriptionId = prescriptionId,
            AccessCode = accessCode,
            Kvnr = kvnr,
            SignedPrescription = card.Sign(PrescriptionBundle.Create(prescriptionId, kvnr)),
            Status = Status.Ready
        };
        _tasks.Add(prescriptionId, task);
        return task;
    }

    private ErxTask Find(string prescriptionId)
    {
        return prescriptionId != null && _tasks.TryGetValue(prescriptionId, out var task)
            ? task
            : throw new HttpBaseException(HttpStatusCode.NotFound, $"Task {prescriptionId} is unknown");
    }

    private ErxTask FindWithSecret(string prescriptionId, string secret, Status expected)
    {
        var task = Find(prescriptionId);
        if (task.Secret == null || task.Secret != secret)
            throw new HttpBaseException(HttpStatusCode.Forbidden, $"Wrong secret for task {prescriptionId}");
        ExpectStatus(task, expected);
        return task;
    }

    private ErxTask FindChargeItem(string prescriptionId, string accessCode)
    {
        var task = Find(prescriptionId);
        if (task.AccessCode != accessCode)
            throw new HttpBaseException(HttpStatusCode.Forbidden, $"Wrong access code for task {prescriptionId}");
        if (task.ChargeItem == null)
            throw new HttpBaseException(HttpStatusCode.NotFound, $"Task {prescriptionId} has no charge item");
        return task;
    }

    private static void ExpectStatus(ErxTask task, Status expected)
    {
        if (task.Status != expected)
            throw new HttpBaseException(HttpStatusCode.Conflict,
                $"Task {task.PrescriptionId} is {StatusCode(task.Status)}, not {StatusCode(expected)}");
    }

    private static string StatusCode(Status status) => status switch
    {
        Status.Ready => "ready",
        Status.InProgress => "in-progress",
        Status.Completed => "completed",
        _ => "cancelled"
    };

    private static XElement TaskXml(ErxTask task)
    {
        return Fhir.Element("Task",
            Fhir.Value("id", task.PrescriptionId),
            Fhir.Identifier(Fhir.PrescriptionIdSystem, task.PrescriptionId),
            Fhir.Identifier(Fhir.AccessCodeSystem, task.AccessCode),
            task.Secret == null ? null : Fhir.Identifier(Fhir.SecretSystem, task.Secret),
            Fhir.Value("status", StatusCode(task.Status)),
            task.Kvnr == null ? null : Fhir.Element("for", Fhir.Identifier(Fhir.KvnrSystem, task.Kvnr)));
    }

    /// <summary>A bundle of the charge item and a binary holding the caller's charge-item data as given.</summary>
    private static string ChargeItemXml(ErxTask task)
    {
        return Fhir.Element("Bundle",
            Fhir.Value("type", "collection"),
            Fhir.Entry(Fhir.Element("ChargeItem",
                Fhir.Value("id", task.PrescriptionId),
                Fhir.Identifier(Fhir.PrescriptionIdSystem, task.PrescriptionId),
                Fhir.Identifier(Fhir.AccessCodeSystem, task.AccessCode),
                Fhir.Value("status", "billable"))),
            Fhir.Entry(Fhir.Binary("application/fhir+xml", Encoding.UTF8.GetBytes(task.ChargeItem)))).ToString();
    }

    private static string Digits(int count)
    {
        return string.Concat(Enumerable.Range(0, count).Select(_ => RandomNumberGenerator.GetInt32(10)));
    }
}
