// Plays the audio items of the page: a tap on an item's title plays it and pauses the others.
$(function () {
    $('.audio-item .audio-title').on('click', function () {
        var item = $(this).closest('.audio-item');
        var audio = item.find('audio')[0];
        $('.audio-item audio').each(function () {
            if (this !== audio) {
                this.pause();
                $(this).closest('.audio-item').removeClass('playing');
            }
        });
        if (audio.paused) {
            audio.play();
            item.addClass('playing');
        } else {
            audio.pause();
            item.removeClass('playing');
        }
    });
    $('.audio-item audio').on('ended', function () {
        $(this).closest('.audio-item').removeClass('playing');
    });
});
