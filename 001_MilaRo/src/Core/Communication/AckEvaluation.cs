/*
 * Decides whether an incoming websocket response acknowledges the request sent under one transport
 * id. AckEvaluation keeps that id and passes each message to a private visitor. The message's
 * Accept call picks the matching Visit overload, and that overload sets Result. A normal response
 * message is parsed, adapted to a business response and kept only if its request transport id
 * matches. A bad-token message always becomes an error.
 */
using LanguageExt;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Common;
using Milaro.Core.Model;
using Milaro.Core.Models;
using static LanguageExt.Prelude;




namespace MilaRo.Core.Communication
{
    public class AckEvaluation
    {
        private readonly TransportId _transportId;

        public AckEvaluation(TransportId transportId)
        {
            _transportId = transportId;
        }

        /// <summary>
        /// None means the message is not the awaited acknowledgment; Some carries either an error
        /// or the matched response.
        /// </summary>
        public Option<Either<Error, IDhResponse>> Evaluate(IDhWebsocketResponseMessage message)
        {
            return AckEvaluationVisitor.Of(message, _transportId);
        }

        class AckEvaluationVisitor : IDhWebsocketResponseVisitor
        {
            private readonly TransportId _transportId;

            private AckEvaluationVisitor(TransportId transportId)
            {
                _transportId = transportId;
            }

            public Option<Either<Error, IDhResponse>> Result { get; private set; }

            public void Visit(DhWebsocketResponseMessage message)
            {
                // Sequence turns Either<Error, Option> into Option<Either>: a parse error becomes
                // Some(Left), a response for another id becomes None, and a match becomes
                // Some(Right).
                Result = ToMatchingResponse().Sequence();
                return;

                Either<Error, Option<IDhResponse>> ToMatchingResponse()
                {
                    return DhResponseDto.From(message.Text)
                        .Map(DhResponseDtoAdapter.AdaptToBlResponse)
                        .Map(MatchByTransportId);
                }
            }

            public void Visit(BadTokenError message)
            {
                var error = ToBadTokenError();
                // A bad token is reported whatever transport id was awaited, so it always ends the
                // wait with an error.
                Result = Some(error);

                Either<Error, IDhResponse> ToBadTokenError()
                {
                    return new Error
                    {
                        Type = ErrorEnum.BadToken,
                        Description = $"The velrefen token used to authenticate is not correct: {message.Message}"
                    };
                }
            }

            /// <summary>
            /// The comparison uses the stored transport id's Equals against the id of the request
            /// the response answers.
            /// </summary>
            private Option<IDhResponse> MatchByTransportId(IDhResponse response) =>
                _transportId.Equals(response.RequestTransportId) ? Some(response) : None;

            public static Option<Either<Error, IDhResponse>> Of(IDhWebsocketResponseMessage message, TransportId transportId)
            {
                // The constructor is private, so Of is the only entry; Result is read after Accept
                // has run a Visit overload.
                var visitor = new AckEvaluationVisitor(transportId);
                message.Accept(visitor);
                return visitor.Result;
            }
        }
    }
}
